/*
 * Declares a class with no state and only an empty constructor.
 */
namespace Delta
{
	public class CDmvtIntensityProjectionAnalysis
	{
		public CDmvtIntensityProjectionAnalysis() { }
	};
}
