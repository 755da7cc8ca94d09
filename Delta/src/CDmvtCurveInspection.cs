/*
 * Owns a rigid-transform helper and three native handles for a curve-inspection model, its output
 * and its surface-defect data, and turns the model into bytes for serialization. Initialize, run
 * from the constructor, creates the transform and zeroes the handles. GetObjectData asks
 * GetModelSerializingLen for a size, fills a managed buffer through ModelSerializing and stores it
 * together with that size. Dispose disposes the transform and frees each handle that is set,
 * zeroing it afterwards.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;


namespace Delta
{


    [Serializable()]
    public partial class CDmvtCurveInspection : Exception, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The transform and the three handles are marked NonSerialized; GetObjectData stores only
        /// the model bytes and their length.
        /// </summary>
        [NonSerialized()]
        CDmvtRigidTrans mTrans;
        [NonSerialized()]
        IntPtr mModel;
        [NonSerialized()]
        IntPtr mOutput;
        [NonSerialized()]
        IntPtr mSurfaceDefect;

        private void Initialize()
        {
            this.mTrans = new CDmvtRigidTrans();
            this.mModel = IntPtr.Zero;
            this.mOutput = IntPtr.Zero;
            this.mSurfaceDefect = IntPtr.Zero;
        }

        /// <summary>
        /// Passes len to Module1.wi and, when the returned pointer is non-zero, lets
        /// dmvtCurveInspectionModelSerializing write the model there. It copies len bytes into
        /// output only when that call returns 1, so output must hold at least len bytes.
        /// </summary>
        private bool ModelSerializing([Out] byte[] output)
        {
            IntPtr handle;
            int len = this.GetModelSerializingLen();
            IntPtr mem;
            bool result = false;
            handle = IntPtr.Zero;
            // A null output or a length of zero or less returns false without any native call.
            if (output != null && len > 0)
            {
                mem = Module1.wi((uint)len);
                handle = mem;
                if (mem != IntPtr.Zero)
                {
                    if (handle != IntPtr.Zero && Module1.dmvtCurveInspectionModelSerializing(this.mModel, handle) == 1)
                    {
                        result = true;
                        Marshal.Copy(handle, output, 0, len);
                    }
                }
            }
            // The pointer is released through Marshal.FreeHGlobal on both the success and the
            // failure path.
            if (handle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(handle);
            }
            return result;
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        //建構函數

        public CDmvtCurveInspection()
        {
            this.Initialize();
        }
        
        /// <summary>
        /// Writes ModelSize and then the model bytes under Model, so a length of 5 stores ModelSize
        /// 5 and a 5-byte array. When the length is zero or less, only ModelSize 0 is written.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            byte[] buffer;
            int len = this.GetModelSerializingLen();
            if (info != null && len > 0)
            {
                info.AddValue("ModelSize", len);
                buffer = new byte[len];
                if (buffer != null)
                {
                    // A model that cannot be serialized fails the write rather than storing zeros.
                    if (!this.ModelSerializing(buffer))
                        throw new SerializationException("the model cannot be serialized");
                    info.AddValue("Model", buffer, buffer.GetType());
                }
            }
            else
            {
                info.AddValue("ModelSize", 0);
            }
        }

        /// <summary>
        /// Only a setter exists, and it ignores the assigned value; assigning merely raises
        /// PropertyChanged for ModelIsValid.
        /// </summary>
        private bool ModelIsValid
        {
           set
            {
                this.OnPropertyChanged("ModelIsValid");
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each resource is released only if present and is then cleared, so a second call does
        /// nothing.
        /// </summary>
        private void ReleaseResources()
        {
            CDmvtRigidTrans trans = this.mTrans;
            if (trans != null)
            {
                trans.Dispose();
                this.mTrans = null;
            }
            IntPtr model = this.mModel;
            if (model != IntPtr.Zero)
            {
                Module1.dmvtCurveInspectionModelFree(model);
                this.mModel = IntPtr.Zero;
            }
            IntPtr output = this.mOutput;
            if (output != IntPtr.Zero)
            {
                Module1.dmvtCurveInspectionOutputFree(output);
                this.mOutput = IntPtr.Zero;
            }
            IntPtr surfaceDefect = this.mSurfaceDefect;
            if (surfaceDefect != IntPtr.Zero)
            {
                Module1.dmvtCurveInspectionSurfaceDefectFree(surfaceDefect);
                this.mSurfaceDefect = IntPtr.Zero;
            }
        }


        /// <summary>
        /// Releases the resources only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

}
