/*
 * Declares a stateless class whose only member is an empty constructor.
 */
namespace Delta
{
	using System.Xml.Serialization;
	using System.Security.Permissions;

	using Microsoft.VisualC.StlClr;


	public class CDmvtNPointsCalibration
	{
		public CDmvtNPointsCalibration()
		{
		}
	};
}
