namespace Delta {
    public partial class CDmvtRegionFilling
    {
        /// <summary>
        /// Paints NewGrayValue over the pixels outside the search regions when FillOuter, else over
        /// those inside them.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Execute(CDmvtImage img)
        {
            void* param = Module1.dmvtRegionFillingParamCreate(mFillOuter ? 1 : 0, mNewGrayValue);
            try
            {
                return FilterProcess(img, GetLocateSource(), param);
            }
            finally
            {
                Module1.dmvtRegionFillingParamFree(param);
            }
        }
    }
}
