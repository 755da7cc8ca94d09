// Stand-in for the native vision library beneath Delta: gray statistics of a region (pixel
// statistics, intensity), and FieldBlock, the param block that serializes its fields, which the
// blob, blob match, stain and subtle match blocks use too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Delta
{
    public static unsafe partial class Module1
    {
        /// <summary>
        /// Mean, population standard deviation, maximum and minimum of the gray pixels in the region;
        /// 0 when the image is not gray or the region holds no pixel.
        /// </summary>
        public static int dmvtRunPixelStatistics(void* img, void* mask, void* bbox, float* avg, float* std, byte* max, byte* min) =>
            CopyStats(Stats.Of(img, mask, bbox), avg, std, max, min);

        /// <summary>
        /// Writes s out; 0 when there is none or a pointer is null.
        /// </summary>
        private static int CopyStats(Stats s, float* avg, float* std, byte* max, byte* min)
        {
            if (s == null || avg == null || std == null || max == null || min == null)
                return 0;
            *avg = (float)s.Mean;
            *std = (float)s.Std;
            *max = s.Max;
            *min = s.Min;
            return 1;
        }

        public static void* dmvtIntensityParamCreate() => Handle.New(new IntensityParam());

        public static int dmvtIntensityParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtIntensityParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtIntensityParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtIntensityParamFree(void* param) => Handle.Free(param);

        public static void* dmvtIntensityOutputCreate() => Handle.New(new IntensityOutput());

        public static void dmvtIntensityOutputFree(void* output) => Handle.Free(output);

        /// <summary>
        /// The statistics that the last successful run kept; 0 before any.
        /// </summary>
        public static int dmvtIntensityOutputGet(void* output, float* avg, float* std, byte* max, byte* min) =>
            CopyStats(Handle.Get<IntensityOutput>(output)?.Result, avg, std, max, min);

        /// <summary>
        /// Keeps the statistics of the region's gray pixels in output; 0 when there are none.
        /// </summary>
        public static int dmvtRunIntensity(void* img, void* mask, void* bbox, void* param, void* output)
        {
            IntensityOutput o = Handle.Get<IntensityOutput>(output);
            Stats s = Stats.Of(img, mask, bbox);
            if (o == null || Handle.Get<IntensityParam>(param) == null || s == null)
                return 0;
            o.Result = s;
            return 1;
        }
    }

    /// <summary>
    /// Count, mean, population standard deviation, minimum and maximum of some gray values.
    /// </summary>
    internal sealed class Stats
    {
        internal int Count;
        internal double Mean, Std;
        internal byte Min, Max;

        /// <summary>
        /// Null when there are no values.
        /// </summary>
        internal static Stats Of(IEnumerable<byte> values)
        {
            byte[] v = values.ToArray();
            if (v.Length == 0)
                return null;
            double mean = v.Average(b => (double)b);
            return new Stats
            {
                Count = v.Length,
                Mean = mean,
                Std = Math.Sqrt(v.Average(b => (b - mean) * (b - mean))),
                Min = v.Min(),
                Max = v.Max()
            };
        }

        /// <summary>
        /// The statistics of the region's pixels in a gray image; null when there is no such image
        /// or the region is empty.
        /// </summary>
        internal static unsafe Stats Of(void* img, void* mask, void* bbox)
        {
            NativeImage image = NativeImage.Of(img);
            NativeRegion region = NativeRegion.Of(img, mask, bbox);
            return image == null || !image.IsGray || region == null ? null : Of(region.Pixels().Select(p => image[p.X, p.Y]));
        }
    }

    /// <summary>
    /// Intensity has no settings.
    /// </summary>
    internal sealed class IntensityParam : FieldBlock
    {
    }

    /// <summary>
    /// The statistics of the last run.
    /// </summary>
    internal sealed class IntensityOutput
    {
        internal Stats Result;
    }

    /// <summary>
    /// A param block whose layout is its fields in the order they are declared: int, uint, byte,
    /// float, double and bool as BinaryWriter writes them, a byte array as its length then its bytes.
    /// </summary>
    internal abstract class FieldBlock : ParamBlock
    {
        private static readonly Dictionary<Type, (Action<BinaryWriter, object> Write, Func<BinaryReader, object> Read)> Kinds =
            new Dictionary<Type, (Action<BinaryWriter, object>, Func<BinaryReader, object>)>
            {
                [typeof(int)] = ((w, v) => w.Write((int)v), r => r.ReadInt32()),
                [typeof(uint)] = ((w, v) => w.Write((uint)v), r => r.ReadUInt32()),
                [typeof(byte)] = ((w, v) => w.Write((byte)v), r => r.ReadByte()),
                [typeof(float)] = ((w, v) => w.Write((float)v), r => r.ReadSingle()),
                [typeof(double)] = ((w, v) => w.Write((double)v), r => r.ReadDouble()),
                [typeof(bool)] = ((w, v) => w.Write((bool)v), r => r.ReadBoolean()),
                [typeof(byte[])] = ((w, v) => { w.Write(((byte[])v).Length); w.Write((byte[])v); }, ReadBytes),
            };

        private IEnumerable<FieldInfo> Fields() =>
            GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(f => f.MetadataToken);

        protected override void Write(BinaryWriter writer)
        {
            foreach (FieldInfo f in Fields())
                Kinds[f.FieldType].Write(writer, f.GetValue(this));
        }

        protected override void Read(BinaryReader reader)
        {
            foreach (FieldInfo f in Fields())
                f.SetValue(this, Kinds[f.FieldType].Read(reader));
        }

        private static object ReadBytes(BinaryReader reader)
        {
            int len = reader.ReadInt32();
            if (len < 0 || len > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new EndOfStreamException();
            return reader.ReadBytes(len);
        }

        /// <summary>
        /// A new block of type T read from the len bytes at buf, as a handle; null when they do not
        /// fit it. The DeSerializing of the models, which make a new model rather than fill one.
        /// </summary>
        internal static unsafe void* NewFrom<T>(int len, sbyte* buf) where T : FieldBlock, new()
        {
            void* handle = Handle.New(new T());
            if (ParamBlock.DeSerializing(handle, len, buf) == 1)
                return handle;
            Handle.Free(handle);
            return null;
        }
    }
}
