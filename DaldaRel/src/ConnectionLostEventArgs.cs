namespace DaldaRel {

    // The sender of OnConnectionLost is the DmvcmDevice whose camera stopped answering.
    public class ConnectionLostEventArgs : System.EventArgs {
    }

}
