/*
 * Rebuilds a curve inspection model from serialized bytes: the constructor checks which entries
 * exist, then passes the stored bytes to the native deserializer, which returns the model handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtCurveInspection
    {
        /// <summary>
        /// Reads the model back from the "ModelSize" and "Model" entries that GetObjectData wrote;
        /// with none, there is no model.
        /// </summary>
        protected unsafe CDmvtCurveInspection(SerializationInfo info, StreamingContext context)
        {
            this.Initialize();
            // Names are gathered first because SerializationInfo throws on a missing name; this
            // lets an object stored without a model still load.
            List<string> names = new List<string>();
            foreach (SerializationEntry entry in info)
                names.Add(entry.Name);
            int len = names.IndexOf("ModelSize") > -1 ? info.GetInt32("ModelSize") : 0;
            byte[] buffer = len > 0 && names.IndexOf("Model") > -1 ? info.GetValue("Model", typeof(byte[])) as byte[] : null;
            // A buffer shorter than the stored length is skipped, so the native side never gets
            // fewer bytes than len; mModel then keeps what Initialize gave it.
            if (buffer != null && buffer.Length >= len)
            {
                fixed (byte* p = buffer)
                {
                    this.mModel = Module1.dmvtCurveInspectionModelDeSerializing(len, new IntPtr(p));
                }
            }
        }

        private int GetModelSerializingLen()
        {
            return Module1.dmvtCurveInspectionModelGetSerializingLen(this.mModel);
        }
    }
}
