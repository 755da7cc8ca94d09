// Stand-in for the native vision library beneath Delta: the curve inspection's model, output and
// surface defect blocks. Delta only serializes, reads back and frees them, and nothing here
// builds one, so the model is the bytes it was read from, handed back as they came.
using System;
using System.IO;

namespace Delta
{
    public static unsafe partial class Module1
    {
        public static int dmvtCurveInspectionModelGetSerializingLen(IntPtr model) => ParamBlock.GetSerializingLen(model.ToPointer());

        public static int dmvtCurveInspectionModelSerializing(IntPtr model, IntPtr buf) => ParamBlock.Serializing(model.ToPointer(), (sbyte*)buf);

        public static IntPtr dmvtCurveInspectionModelDeSerializing(int len, IntPtr buf) => new IntPtr(FromBytes(new CurveInspectionModel(), len, (sbyte*)buf));

        public static void dmvtCurveInspectionModelFree(IntPtr model) => Handle.Free(model.ToPointer());

        public static void dmvtCurveInspectionOutputFree(IntPtr output) => Handle.Free(output.ToPointer());

        public static void dmvtCurveInspectionSurfaceDefectFree(IntPtr defect) => Handle.Free(defect.ToPointer());
    }

    internal sealed class CurveInspectionModel : ParamBlock
    {
        private byte[] mBytes = new byte[0];

        protected override void Write(BinaryWriter writer) => writer.Write(mBytes);

        protected override void Read(BinaryReader reader) => mBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
    }
}
