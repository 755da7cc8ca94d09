using System.Runtime.InteropServices;

namespace Delta
{
	public partial class CDmvtColorDistance
	{
		/// <summary>
		/// Makes dst a gray image of img's size holding the distance of each pixel of the colour
		/// image img to the colour (ch1, ch2, ch3): R, G, B, or H, S, V when hsv_color_space.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static unsafe bool CloneOutput(
			[MarshalAs(UnmanagedType.U1)] bool hsv_color_space,
			byte ch1,
			byte ch2,
			byte ch3,
			CDmvtImage img,
			CDmvtImage dst)
		{
			if (img == null || dst == null || !dst.GenerateImage(img.Width, img.Height, CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_GRAY))
				return false;
			return Module1.dmvtRunColorDistance(hsv_color_space ? 1 : 0, ch1, ch2, ch3, img.GetHandle(), dst.GetHandle()) == 1;
		}
	}
}
