/*
 * Keeps a TCP connection to an IPv4 endpoint and runs a chain of asynchronous receives, where each
 * callback starts the next receive. SendPacket writes bytes synchronously, then blocks until the
 * receive callback signals that data has arrived or until Timeout expires. The two threads
 * coordinate through isCheck, isSuccess and the AutoResetEvent. A zero-byte read or a socket error
 * during receive raises DisconnectEvent. Connect must succeed before SendPacket can return true.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EvroVan
{
    public class TcpClient : IDisposable
    {
        /// <summary>
        /// Raised from the receive callback, when the peer closes the connection or a receive fails
        /// with a socket error.
        /// </summary>
        public event EventHandler DisconnectEvent;

        /// <summary>
        /// Returns false once the socket has been nulled. Otherwise it returns Socket.Connected,
        /// which reflects the state at the last I/O operation and can stay true after the link
        /// silently drops.
        /// </summary>
        public bool IsConnect
        {
            get
            {
                if (clientSocket == null)
                {
                    return false;
                }
                return clientSocket.Connected;
            }
        }

        public string Ip
        {
            get
            {
                return ip;
            }

            set
            {
                // An unparsable value is replaced by text that also fails to parse, so Connect
                // later returns false without trying to connect.
                if (IPAddress.TryParse(value, out _))
                {
                    ip = value;
                }
                else
                {
                    ip = "Invalid IP address";
                }
            }
        }

        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
            }
        }

        public int Timeout
        {
            get
            {
                return timeout;
            }
            // Clamps the value to 500..10000 ms: 200 becomes 500, and 12000 becomes 10000. Only
            // SendPacket's wait for a reply uses it.
            set
            {
                if (value < 500)
                {
                    timeout = 500;
                }
                else if (value >= 10000)
                {
                    timeout = 10000;
                }
                else
                {
                    timeout = value;
                }
            }
        }

        /// <summary>
        /// Created on the first WaitForData call and reused for every later receive in the chain.
        /// </summary>
        private AsyncCallback asyncCallBack;
        private Socket clientSocket;
        /// <summary>
        /// Serializes SendPacket calls, because isCheck, isSuccess and sync can track only one
        /// pending reply at a time.
        /// </summary>
        private object locker = new object();
        private bool disposed;

        private System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();

        private string ip;
        private IPEndPoint ipEndPoint;
        private int port;
        private int timeout;

        /// <summary>
        /// Only while this is true does a received chunk count as a reply for SendPacket.
        /// </summary>
        private bool isCheck;
        private bool isSuccess;

        private ushort[] checkData;
        /// <summary>
        /// Set by the receive callback and waited on by SendPacket.
        /// </summary>
        private AutoResetEvent sync;

        /// <summary>
        /// Defaults are loopback, port 9487 and a 1000 ms reply timeout. No connection is opened
        /// here.
        /// </summary>
        public TcpClient()
        {
            this.port = 9487;
            this.ip = "127.0.0.1";
            this.isCheck = false;
            this.isSuccess = false;
            this.timeout = 1000;
            this.checkData = new ushort[1406];
            this.sync = new AutoResetEvent(false);
        }

        /// <summary>
        /// Passes false so the finalizer does not touch the socket or the event.
        /// </summary>
        ~TcpClient()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Waits a fixed 1000 ms for the connection, regardless of Timeout. Returns false for an
        /// unparsable Ip, a timeout or a SocketException, and rethrows any other exception after
        /// logging it.
        /// </summary>
        public bool Connect()
        {
            // A socket still open from an earlier Connect is closed first, so its receive loop
            // ends and cannot later close the new one.
            this.clientSocket?.Close();
            this.clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            IPAddress ipAddress = null;
            IAsyncResult result;

            if (IPAddress.TryParse(this.ip, out ipAddress))
            {
                try
                {
                    ipEndPoint = new IPEndPoint(ipAddress, this.port);
                    result = clientSocket.BeginConnect(ipEndPoint, null, null);

                    // If the wait expires, Connected is still false, so the socket is closed below
                    // and the pending attempt ends with it.
                    result.AsyncWaitHandle.WaitOne(1000);
                    if (clientSocket.Connected)
                    {
                        clientSocket.EndConnect(result);

                        // The receive chain starts only after EndConnect has completed the
                        // connect.
                        WaitForData();
                        timer.Restart();
                    }
                    else
                    {
                        clientSocket.Close();
                        return false;
                    }

                    return true;
                }
                catch(SocketException socketE)
                { 
                    Console.WriteLine(ToString() + ".Connect: " + socketE.ToString());
                    return false;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ToString() + ".Connect: " + ex.ToString());
                    throw;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts one BeginReceive with a fresh buffer. OnDataReceived calls this method again after
        /// each chunk, so one receive stays outstanding. If the socket is not connected, nothing is
        /// posted and the chain stops.
        /// </summary>
        public void WaitForData()
        {
            try
            {
                if (asyncCallBack == null)
                {
                    asyncCallBack = new AsyncCallback(OnDataReceived);
                }
                // The packet carries its own socket as the async state, so the callback ends the
                // receive on the socket it was started on, even if Connect has since replaced the
                // field.
                SocketPacketClient packet = new SocketPacketClient(clientSocket);
                if (clientSocket.Connected)
                {
                    clientSocket.BeginReceive(packet.GetDataBuffer(), 0,
                                                        packet.GetDataBuffer().Length,
                                                        SocketFlags.None,
                                                        asyncCallBack,
                                                        packet);
                }
            }
            catch (SocketException socketE)
            {
                Console.WriteLine(ToString() + ".WaitForData: " + socketE.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ToString() + ".WaitForData: " + ex.ToString());
                throw;
            }
        }

        public void OnDataReceived(IAsyncResult asyn)
        {
            if (asyn != null)
            {
                try
                {
                    SocketPacketClient packet = (SocketPacketClient)asyn.AsyncState;
                    // EndReceive returns the number of bytes read into the packet buffer.
                    int bufferCnt = packet.CurrentSocket.EndReceive(asyn);

                    // Zero bytes means the peer closed the connection; the socket is dropped and
                    // DisconnectEvent raised.
                    if (bufferCnt != 0 && packet.CurrentSocket.Connected)
                    {
                        // Any non-empty chunk counts as success, and its bytes are only logged as
                        // ASCII. A chunk that arrives while no send is waiting is read and
                        // dropped.
                        if (isCheck)
                        {
                            Console.WriteLine(Encoding.ASCII.GetString(packet.GetDataBuffer(), 0, bufferCnt));
                            this.isSuccess = true;
                            this.sync.Set();
                        }
                        // Re-arms the receive so the chain continues.
                        WaitForData();
                    }
                    else
                    {
                        clientSocket?.Close();
                        clientSocket = null;
                        DisconnectEvent?.Invoke(this, EventArgs.Empty);
                    }
                }
                catch (ObjectDisposedException disposedE)
                {
                    Console.WriteLine(ToString() + ".OnDataReceived: " + disposedE.ToString());
                }
                catch (SocketException socketE)
                {
                    Console.WriteLine(ToString() + ".OnDataReceived: " + socketE.ToString());
                    DisconnectEvent?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ToString() + ".OnDataReceived: " + ex.ToString());
                    throw;
                }
            }
            else
            {
                clientSocket?.Close();
                clientSocket = null;
                return;
            }
        }

        /// <summary>
        /// Clears the reply state and closes the socket. It always returns true and raises no event
        /// itself.
        /// </summary>
        public bool Disconnect()
        {
            this.isCheck = false;
            this.isSuccess = false;

            clientSocket?.Close();
            clientSocket = null;

            return true;
        }

        #region Dispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops. Managed members are released only
        /// when called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (clientSocket != null)
                {
                    clientSocket.Dispose();
                    clientSocket = null;
                }
                if (sync != null)
                {
                    sync.Dispose();
                    sync = null;
                }

            }

            this.disposed = true;
        }
        #endregion

        /// <summary>
        /// Returns true only if data arrives within Timeout ms after the send. It returns false
        /// when there is no connected socket, when the send fails, or when the wait times out.
        /// </summary>
        public bool SendPacket(byte[] data)
        {
            // Read once: a peer's close may null the field from the receive callback meanwhile.
            Socket socket = clientSocket;
            if (socket == null || !socket.Connected)
            {
                return false;
            }

            lock (this.locker)
            {
                this.isCheck = true;
                this.isSuccess = false;
                // Reset clears any signal left over from an earlier exchange, which would
                // otherwise satisfy this wait at once.
                this.sync.Reset();

                try
                {
                    socket.Send(data);
                }
                catch (SocketException socketE)
                {
                    Console.WriteLine(ToString() + ".SandPacket: " + socketE.ToString());
                    return false;
                }
                catch (ObjectDisposedException disposedE)
                {
                    Console.WriteLine(ToString() + ".SandPacket: " + disposedE.ToString());
                    return false;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ToString() + ".SandPacket: " + ex.ToString());
                    throw;
                }


                bool isTimeOut = false;
                // Blocks the caller, while holding the lock, for up to timeout ms. With Timeout at
                // 1000, a reply at 1200 ms makes this return false.
                if (!this.sync.WaitOne(this.timeout))
                {
                    isTimeOut = true;
                }

                // Cleared so that chunks arriving after the wait no longer set isSuccess or signal
                // sync.
                this.isCheck = false;

                if (this.isSuccess && !isTimeOut)
                {
                    return true;
                }
                else
                {
                    // On a timeout, isSuccess is normally still false, so both messages print.
                    if (!this.isSuccess)
                    {
                        Console.WriteLine("ModbusResponseCheck Failure");
                    }

                    if (isTimeOut)
                    {
                        Console.WriteLine("SandPacket Timeout");
                    }

                    return false;
                }
            }
        }
    }
}
