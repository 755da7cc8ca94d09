namespace DaldaRel {

    // One Mono8 frame: Width × Height bytes, row by row, copied out of the native buffer.
    public class ImageAcquiredEventArgs : System.EventArgs {

        public ImageAcquiredEventArgs(int width, int height, byte[] buffer) {
            Width = width;
            Height = height;
            Buffer = buffer;
        }

        public int Width { get; }
        public int Height { get; }
        public byte[] Buffer { get; }
    }

}
