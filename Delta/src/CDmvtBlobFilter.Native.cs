using System.Runtime.InteropServices;

namespace Delta {
  public partial class CDmvtBlobFilter {
    /// <summary>
    /// Repaints with NewGrayValue the blobs of the search regions (placed by the locate source) that
    /// FindWhite, the gray range and the area range select. The native param block lives for this
    /// call only.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool Execute(CDmvtImage img) {
      void* param = Module1.dmvtBlobFilterParamCreate();
      try {
        return 1 == Module1.dmvtBlobFilterParamSet(param, mFindWhite ? 1 : 0, mGrayLower, mGrayUpper, mAreaLower, mAreaUpper, mNewGrayValue) &&
          FilterProcess(img, GetLocateSource(), param);
      } finally {
        Module1.dmvtBlobFilterParamFree(param);
      }
    }
  }
}
