namespace DaldaRel {

    using System;

    // Thrown when a native call returns a failed status; the message is the status's description.
    public class DmvcmException : Exception {

        public DmvcmException(DmvcmStatusCode code, string description) : base(description) {
            Code = code;
        }

        public DmvcmStatusCode Code { get; }
    }

}
