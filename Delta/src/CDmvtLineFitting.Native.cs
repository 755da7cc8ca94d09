using System.Runtime.Serialization;

namespace Delta
{
    public partial class CDmvtLineFitting
    {
        /// <summary>
        /// Reads what GetObjectData writes: after a true "Exist", the tracer's settings and search
        /// regions, which then become this object's regions too. After a false one the object is
        /// as a disposed one.
        /// </summary>
        protected CDmvtLineFitting(SerializationInfo info, StreamingContext context)
        {
            bool constructed = false;
            try
            {
                if (info.GetBoolean("Exist"))
                {
                    mParam = new CDmvtEdgePosTracing(info, context);
                    DeSerializeROI();
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Dispose(true);
                }
            }
        }
    }
}
