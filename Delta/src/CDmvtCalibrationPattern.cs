/*
 * Declares an empty calibration pattern class with no members.
 */
namespace Delta
{
    public class CDmvtCalibrationPattern
    {

    }
}
