namespace Delta
{
    using System.Runtime.Serialization;

    public partial class CDmvtCircleFitting
    {
        /// <summary>
        /// Reads what GetObjectData writes: after a true "Exist", the tracer's settings and search
        /// regions, which then become this object's regions too. After a false one the object is
        /// as a disposed one.
        /// </summary>
        protected CDmvtCircleFitting(SerializationInfo info, StreamingContext context)
        {
            bool retState = false;
            try
            {
                if (info.GetBoolean("Exist"))
                {
                    this.mParam = new CDmvtEdgePosTracing(info, context);
                    DeSerializeROI();
                }
                retState = true;
            }
            finally
            {
                if (!retState) Dispose(true);
            }
        }
    }
}
