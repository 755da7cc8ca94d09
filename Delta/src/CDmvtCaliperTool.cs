/*
 * Wraps a native caliper-tool model behind managed training, ROI, serialization and disposal
 * calls. Native state is held as raw pointers next to a managed rigid transform and mask image,
 * and all of these are left out of default serialization. The model instead travels as a byte
 * block that GetObjectData writes through ModelSerializing. ReleaseResources passes each pointer
 * to its matching Module1 free routine and then clears the field, and Dispose runs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows;
using System.Runtime.Serialization;

namespace Delta
{
    [Serializable()]
    public partial class CDmvtCaliperTool : CDmvtAlgoBase
    {
        [NonSerialized()]
        private CDmvtImage mMaskImg;
        [NonSerialized()]
        private CDmvtRigidTrans mTrans;

        /// <summary>
        /// These are opaque native handles, and null means nothing is held; ReleaseResources and
        /// ModelIsValid both rely on that.
        /// </summary>
        [NonSerialized()]
        private unsafe void* mBaseLineInfo;
        [NonSerialized()]
        private unsafe void* mModel;
        [NonSerialized()]
        private unsafe void* mOutput;

        /// <summary>
        /// Every handle starts as null, so the tool reads as empty until something assigns one, and
        /// the transform that Train needs is created here.
        /// </summary>
        private unsafe void Initialize()
        {

            mTrans = new CDmvtRigidTrans();

            mModel = null;
            mOutput = null;
            mMaskImg = null;
            mBaseLineInfo = null;

        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool ModelSerializing(byte[] output)
        {
            // output must hold at least size bytes or Marshal.Copy throws. Bytes are copied out
            // only when the native call returns exactly 1; any other result leaves output
            // untouched and returns false.
            int size = GetModelSerializingLen();
            IntPtr hglobal = IntPtr.Zero;
            bool success = false;
            sbyte* data = null;
            if ((output != null) && (size > 0))
            {
                hglobal = Module1.wi((uint)size);
                if (hglobal != IntPtr.Zero)
                {
                    data = (sbyte*)hglobal.ToPointer();
                    if ((data != null) && ((Module1.dmvtCaliperToolModelSerializing(mModel, data) == 1)))
                    {
                        success = true;
                        IntPtr temp = new IntPtr(data);
                        Marshal.Copy(temp, output, 0, size);
                    }
                }
            }
            // The unmanaged block is released on every path, including a failed native call,
            // because only the managed copy survives.
            if (hglobal != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(hglobal);
            }
            return success;
        }

        public CDmvtCaliperTool()
        {
            // If Initialize throws, constructed stays false and the base is disposed before the
            // exception propagates.
            bool constructed = false;
            try
            {
                Initialize();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                byte[] output;
                int size = GetModelSerializingLen();
                // ModelSize is always written, but Model only when the length is positive, so a
                // reader should check ModelSize before asking for Model.
                if (size > 0)
                {
                    info.AddValue("ModelSize", size);
                    output = new byte[size];
                    if (output != null)
                    {
                        // A block that cannot be serialized fails the write rather than storing zeros.
                        if (!ModelSerializing(output))
                            throw new SerializationException("the model cannot be serialized");
                        info.AddValue("Model", output, output.GetType());
                    }
                }
                else
                {
                    info.AddValue("ModelSize", 0);
                }
                SerializeAlgoBaseData(info, context);
            }
        }

        /// <summary>
        /// The getter reflects only whether mModel is non-null. The setter stores nothing and just
        /// raises the change notification.
        /// </summary>
        public unsafe bool ModelIsValid
        {
            get { return mModel != null; }
            [param: MarshalAs(UnmanagedType.U1)]
            private set { OnPropertyChanged("ModelIsValid"); }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddSearchROI(CDmvtRoi roi)
        {
            if (roi != null)
            {
                List<CDmvtRoi> rois = GetSearchRoiHandle();
                // Until three search ROIs exist, only rotated-rectangle ROIs are accepted. With
                // two held, a plain CDmvtRoi returns false; with three held, any ROI goes to the
                // base. A null roi goes straight to the base.
                if ((rois == null) || ((rois.Count < 3)))
                {
                    if (roi as CDmvtRotRectRoi != null)
                    {
                        return base.AddSearchROI(roi);
                    }
                    return false;
                }
            }
            return base.AddSearchROI(roi);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Train(CDmvtImage img, DMVT_ALGO_CALIPER_TOOL_OBJECT_TYPE type, DMVT_ALGO_CALIPER_TOOL_SEARCH_DIR dir)
        {

            // The old model is released and cleared first, so a refused or failed training leaves
            // no stale model and ModelIsValid reads false.
            Module1.dmvtCaliperToolModelFree(mModel);
            mModel = null;

            ModelIsValid = false;

            CDmvtRigidTrans trans = mTrans;
            // mTrans is null after ReleaseResources, and then training is refused with false.
            if (trans != null)
            {
                trans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0, 0, 0, 0, 0);
                return Train(img, GetMaskHandle(img, mTrans), type, dir);
            }

            return false;
        }

        private unsafe void ReleaseResources()
        {
            // Each field is copied to a local, released, then set to null, so a repeated call
            // finds nothing and releases nothing twice.
            CDmvtRigidTrans trans = mTrans;
            if (trans != null)
            {
                ((IDisposable)trans).Dispose();
                mTrans = null;
            }
            CDmvtImage maskImg = mMaskImg;
            if (maskImg != null)
            {
                ((IDisposable)maskImg).Dispose();
                mMaskImg = null;
            }
            void* model = mModel;
            if (model != null)
            {
                Module1.dmvtCaliperToolModelFree(model);
                mModel = null;
            }
            void* output = mOutput;
            if (output != null)
            {
                Module1.dmvtCaliperToolOutputFree(output);
                mOutput = null;
            }
            void* baseLineInfo = mBaseLineInfo;
            if (baseLineInfo != null)
            {
                Module1.dmvtCaliperToolBaseLineFree(baseLineInfo);
                mBaseLineInfo = null;
            }
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Resources are released only when disposing is true, and the finally block makes sure
            // base.Dispose(true) still runs if a release step throws.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

}
