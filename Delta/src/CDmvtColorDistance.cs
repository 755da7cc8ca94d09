/*
 * Creates a new image, fills it through the overload taking a destination, and returns it, or null
 * on failure.
 */
using System.Runtime.InteropServices;

namespace Delta
{
	public partial class CDmvtColorDistance
	{
		public static CDmvtImage CloneOutput(
			[MarshalAs(UnmanagedType.U1)] bool hsv_color_space,
			byte ch1,
			byte ch2,
			byte ch3,
			CDmvtImage img)
		{
			CDmvtImage result = new CDmvtImage();
			if (!CloneOutput(hsv_color_space, ch1, ch2, ch3, img, result)) {
				// Disposed here because the caller never receives it.
				if (result != null)
					result.Dispose();
				return null;
			}
			return result;
		}
	}
}
