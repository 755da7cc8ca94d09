/*
 * Pairs a socket with one 1024-byte buffer.
 */
using System.Net.Sockets;

namespace EvroVan
{
    public class SocketPacketClient
    {
        public Socket CurrentSocket { get; }

        /// <summary>
        /// GetDataBuffer hands out this same array, not a copy, so every caller shares it.
        /// </summary>
        private byte[] dataBuffer = new byte[1024];

        public SocketPacketClient(Socket socket)
        {
            this.CurrentSocket = socket;
        }

        public byte[] GetDataBuffer()
        {
            return dataBuffer;
        }
    }
}
