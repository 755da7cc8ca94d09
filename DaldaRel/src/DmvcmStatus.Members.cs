namespace DaldaRel {

    unsafe public partial class DmvcmStatus {

        // Releases the native status once; a second call finds nothing left to release.
        void Release() {
            if (ptr != null) {
                Module1.bhn(ptr);
                ptr = null;
            }
        }

        // Reads a status that a native call returned, releases it, and throws if it is a failure.
        internal static void Check(void* status) {
            using (var s = new DmvcmStatus(status)) {
                if (s.IsFailure) {
                    throw new DmvcmException(s.Code, s.Description);
                }
            }
        }
    }

}
