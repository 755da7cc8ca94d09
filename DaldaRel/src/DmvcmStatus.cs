/*
 * Wraps a pointer to a native status record and exposes its code, description and success, failure
 * and pending flags as managed properties that read through Module1 on each access. The pointer is
 * stored unchecked at construction. Both Destruct and Dispose end in Release.
 */
namespace DaldaRel {

    using System;
    using System.Runtime;
    using System.Runtime.ExceptionServices;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    unsafe public partial class DmvcmStatus : IDisposable {

        // Fields
        Dmvcm.DmvcmStatus* ptr;

        // Constructors
        public DmvcmStatus(void* _Status) {
            ptr = (Dmvcm.DmvcmStatus*)_Status;
        }
        void Destruct() {
            Release();
        }

        // Properties
        public DmvcmStatusCode Code {
            get {
                // Reads an int at the address Module1 returns and casts it to DmvcmStatusCode
                // without a range check.
                return (DmvcmStatusCode)(*(int*)Module1.bhm(ptr));
            }
        }
        public string Description {
            get {
                // Builds a new managed string on every get.
                return new string(Module1.brt((Dmvcm.readonly_string*)Module1.bho(ptr)));
            }
        }
        public bool IsSuccess {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return Module1.bhp(ptr);
            }
        }
        public bool IsFailure {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return Module1.bhq(ptr);
            }
        }
        public bool IsPending {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return Module1.bhr(ptr);
            }
        }

        // Methods
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {

            // Release runs whatever disposing is.
            if (disposing) {
                Release();
            }
            else {
                Release();
            }
        }
        public void Dispose() {
            Dispose(true);
            // Keeps the collector from running a finalizer after explicit disposal.
            GC.SuppressFinalize(this);
        }
    }

}
