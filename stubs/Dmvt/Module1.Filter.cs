// Stand-in for the native vision library beneath Delta: the in-place filter run that
// CDmvtFilterRoi.FilterProcess calls, and the inverting filter.
using System.IO;

namespace Delta
{
    public static unsafe partial class Module1
    {
        /// <summary>
        /// Runs the filter whose param block param is (a FilterParam) on img, in place, on the
        /// pixels inside bbox where mask is not 0.
        /// </summary>
        public static int dmvtRunFilter(void* img, void* mask, void* bbox, void* param)
        {
            NativeImage image = NativeImage.Of(img);
            NativeRegion region = NativeRegion.Of(img, mask, bbox);
            FilterParam filter = Handle.Get<FilterParam>(param);
            return image != null && region != null && filter != null && filter.Run(image, region) ? 1 : 0;
        }

        public static void* dmvtInvertingParamCreate() => Handle.New(new InvertingParam());

        public static int dmvtInvertingParamGetSerializingLen(void* param) => ParamBlock.GetSerializingLen(param);

        public static int dmvtInvertingParamSerializing(void* param, sbyte* buf) => ParamBlock.Serializing(param, buf);

        public static int dmvtInvertingParamDeSerializing(void* param, int len, sbyte* buf) => ParamBlock.DeSerializing(param, len, buf);

        public static void dmvtInvertingParamFree(void* param) => Handle.Free(param);
    }

    /// <summary>
    /// Inverting has no settings: every byte of the region becomes 255 - v.
    /// </summary>
    internal sealed class InvertingParam : FilterParam
    {
        protected override void Write(BinaryWriter writer) { }

        protected override void Read(BinaryReader reader) { }

        internal override bool Run(NativeImage img, NativeRegion region)
        {
            foreach (var (x, y) in region.Pixels())
                for (int c = 0; c < img.Channels; c++)
                    img[x, y, c] = (byte)(255 - img[x, y, c]);
            return true;
        }
    }
}
