/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Delta {
    public class CDmvtPeakDetection
    {
        public CDmvtPeakDetection()
        {
        }
    }
}
