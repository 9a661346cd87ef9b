/*
 * Keeps one TCP connection to an ePay terminal and exchanges UTF-8 text frames, each wrapped as
 * STX, payload, ETX, NL. A background receiver thread reads these frames. Callers send with
 * SendAndReceive, which blocks, or SendAndRegisterAsync, which uses a callback. Both put a
 * PendingRequest into a FIFO queue, and each non-async response completes the oldest entry, so
 * responses are matched by arrival order alone. Async messages skip the queue and go to
 * MessageReceived. The queue is also the lock object, and timeouts, send failures and disconnects
 * drain it by completing requests with a null response.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dratetia.ePay.Messages;
using Dratetia.ePay.Messages.Async;
using Dratetia.ePay.Messages.Internal;

namespace Dratetia.ePay
{
    /// <summary>
    /// Holds a sent request, its completion callback and the time it was registered; the receiver
    /// thread compares SinceUtc plus Timeout against the clock to expire it.
    /// </summary>
    internal class PendingRequest
    {
        private Action<PendingRequest> _callback;

        public IePayRequest Request { get; set; }

        public IePayResponse Response { get; private set; }

        public int Timeout { get; set; }

        public DateTime SinceUtc { get; set; }

        public bool CanBeAborted { get; private set; }

        public PendingRequest(IePayRequest request, int timeout, bool async, Action<PendingRequest> cb)
        {
            Request = request;
            // Only screen requests count as abortable; CanSend uses this to decide whether a new
            // request may cancel the queued one or must be refused.
            CanBeAborted = request is ScreenReq;
            _callback = cb;
            Timeout = timeout;
            SinceUtc = DateTime.UtcNow;
        }

        public void TriggerCallback(IePayResponse rsp)
        {
            Response = rsp;
            // The callback runs on the thread pool, so the receiver thread keeps reading, and a
            // callback fired from inside a lock (as in Disconnect) does not execute while that
            // lock is held.
            Task.Run(() => _callback.Invoke(this));
        }
    }

    internal class ePayComm : IDisposable
    {
        private const string _name = "ePayInterface";
        private System.Net.IPAddress _ip;
        private int _port, _timeout, _connectTimeout;
        private System.Net.Sockets.Socket _socket;
        /// <summary>
        /// Outstanding requests in send order, and the lock guarding them; the head is the request
        /// that the next non-async response is taken to answer.
        /// </summary>
        private Queue<PendingRequest> _pendingRequests = new Queue<PendingRequest>();
        private bool _verboseLogging;
        private bool _traceComms;

        public delegate void AsyncMessageReceivedEventHandler(IePayAsnycMessage message);
        public event AsyncMessageReceivedEventHandler MessageReceived;
        public event EventHandler<CommTraceEventArgs> CommTrace;

        /// <summary>
        /// STX opens a frame, and ETX followed by NL closes it, both when sending (SendBytes) and
        /// when receiving (ReceiveBytes).
        /// </summary>
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte NL = 0x0A;
        private const byte CAN = 0x18;

        /// <summary>
        /// When false, the socket is closed after each terminating response and reopened lazily by
        /// the next Send.
        /// </summary>
        bool _holdConnectionOpen = false;
        /// <summary>
        /// Invoked before every connection attempt, including reconnects made by Send.
        /// </summary>
        Action _preConnectCallback;

        internal ePayComm(string ip, int port, int timeout, int connectTimeout, bool holdConnectionOpen, bool verboseLogging, bool traceComms, Action preConnectCallback)
        {
            // Both timeouts are in milliseconds; the default timeout applies to requests that pass
            // no timeout of their own.
            if (timeout <= 0)
                throw new ArgumentOutOfRangeException("timeout", "Timeout must be a positive number (milliseconds).");
            if (connectTimeout <= 0)
                throw new ArgumentOutOfRangeException("connectTimeout", "Connect timeout must be a positive number (milliseconds).");
            _ip = System.Net.IPAddress.Parse(ip);
            _port = port;
            _timeout = timeout;
            _connectTimeout = connectTimeout;
            _holdConnectionOpen = holdConnectionOpen;
            _verboseLogging = verboseLogging;
            _traceComms = traceComms;
            _preConnectCallback = preConnectCallback;
            // The receiver thread starts at construction, whether or not a connection exists, and
            // loops forever; as a background thread it does not keep the process alive.
            new Thread(Receiver) { IsBackground = true, Name = "ePayReceiver" }.Start();
        }

        private void Receiver()
        {
            while (true)
            {
                try
                {
                    PendingRequest pr = null;

                    lock (_pendingRequests)
                    {
                        if (_pendingRequests.Count > 0)
                        {
                            pr = _pendingRequests.Peek();
                            // A non-positive per-request timeout disables expiry. Example: Timeout
                            // 30000 registered at 12:00:00.000 expires on the first pass after
                            // 12:00:30.000.
                            if (pr.Timeout > 0)
                            {
                                if (pr.SinceUtc.AddMilliseconds(pr.Timeout) < DateTime.UtcNow)
                                {
                                    Logger.Warning(_name, "Timeout while waiting for response.");
                                    // Disconnect already fails every queued request with null, so
                                    // this dequeue normally finds nothing. Monitor locks are
                                    // reentrant, so the nested locks in Disconnect and TryDequeue
                                    // don't deadlock here.
                                    Disconnect();
                                    if (TryDequeue(out pr))
                                        pr.TriggerCallback(null);
                                    continue;
                                }
                            }
                        }
                    }

                    // The receiver never connects by itself; it idles in 10 ms steps until Send
                    // opens a socket.
                    if (!IsConnected())
                    {
                        Thread.Sleep(10);
                        continue;
                    }

                    // ReceiveBytes restarts its timer on each byte, so 5000 ms is the allowed
                    // silence; a null return just loops back to re-check the request timeout and
                    // connection.
                    var rsp = ReceiveBytes(5000);
                    if (rsp == null)
                        continue;
                    var str = System.Text.Encoding.UTF8.GetString(rsp);
                    if (_verboseLogging)
                        Logger.Debug(_name, "Received from ePay: {0}", str);
                    if (_traceComms)
                        CommTrace.Invoke(this, new CommTraceEventArgs(str, false));
                    IePayResponse msg;
                    try
                    {
                        // Frames that decode to null or throw are dropped without dequeuing, so
                        // the pending request keeps waiting until it gets a response or times out.
                        msg = Factory.Decode(str);
                        if (msg == null)
                        {
                            Logger.Warning(_name, "Not valid IePayResponse");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning(_name, "Error decoding into IePayResponse", ex);
                        continue;
                    }

                    if (msg.IsAsyncMessage)
                    {
                        // An async message shows the connection is still alive, so refresh the pending request's timestamp.
                        if (pr != null)
                            pr.SinceUtc = DateTime.UtcNow;

                        if (!(msg is IePayAsnycMessage asyncmsg))
                            Logger.Error(_name, "Received response type {0} which couldn't be parsed as IePayAsnycMessage", msg.GetType());
                        else
                        {
                            if (MessageReceived == null)
                                Logger.Error(_name, "Received async message but nobody is listening. Details: {0}.", asyncmsg);
                            else
                            {
                                try
                                {
                                    // Handler exceptions are caught so a faulty subscriber cannot
                                    // stop the receiver loop.
                                    MessageReceived(asyncmsg);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(_name, "Exception occurred while processing asynchronous message.", ex);
                                }
                            }
                        }
                        continue;
                    }

                    // Each non-async response completes exactly the oldest pending request,
                    // whatever request it actually answers.
                    if (!TryDequeue(out pr))
                    {
                        Logger.Warning(_name, "Received response from ePay, but no pending requests. Don't know who to inform. ActualMessage {0}.", msg.ActualMessage.ToString());
                        continue;
                    }

                    // The request is dequeued before this Disconnect, so the drain inside
                    // Disconnect fails only the requests queued behind it, and this one still gets
                    // its response.
                    if(msg.IsTerminatingMessage && !_holdConnectionOpen)
                    {
                        Disconnect();
                    }

                    pr.TriggerCallback(msg);
                }
                catch(Exception ex)
                {
                    // Any other failure is logged and the loop continues, so the receiver thread
                    // never exits.
                    Logger.Error(_name, "Failed in Receiver task.", ex);
                }
            }
        }

        private bool TryDequeue(out PendingRequest pr)
        {
            lock (_pendingRequests)
            {
                if (_pendingRequests.Count > 0)
                {
                    pr = _pendingRequests.Dequeue();
                    return true;
                }
                pr = null;
                return false;
            }
        }

        internal bool IsConnected()
        {
            // Socket.Connected reflects the state as of the last socket operation, so a peer that
            // has gone away may still read as connected until a read or write fails.
            return _socket != null && _socket.Connected;
        }

        internal bool Connect()
        {
            // Closing any previous socket first also fails every pending request with null.
            Disconnect();

            _preConnectCallback?.Invoke();

            try
            {
                _socket = new System.Net.Sockets.Socket(_ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                _socket.SendTimeout = 5000;
                _socket.ReceiveTimeout = 5000;
                _socket.Blocking = true;
                // BeginConnect bounded by WaitOne limits the attempt to the connect timeout; if it
                // expires or the socket isn't connected, Disconnect drops the socket and false is
                // returned.
                var result = _socket.BeginConnect(new System.Net.IPEndPoint(_ip, _port), null, null);
                var success = result.AsyncWaitHandle.WaitOne(_connectTimeout);
                if (!success || !_socket.Connected)
                {
                    Logger.Warning(_name, "Could not establish connection with ePay {0}:{1}", _ip, _port);
                    Disconnect();
                    return false;
                }
                // Linger enabled with zero seconds makes closing reset the connection immediately
                // instead of waiting for unsent data.
                LingerOption lingerOption = new LingerOption(true, 0);
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, lingerOption);
                Logger.Debug(_name, "Connected to ePay");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Could not connect to ePay.", ex);
                return false;
            }
        }

        internal void Disconnect()
        {
            if (_socket != null)
            {
                try
                {
                    if (_socket.Connected)
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                        _socket.Disconnect(false);
                        Logger.Debug(_name, "Communication with ePay is now disconnected.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(_name, "Could not disconnect.", ex);
                }
                // Clearing the reference makes IsConnected false, so the receiver idles and the
                // next Send reconnects.
                _socket = null;
            }

            // Every queued request is completed with null; callbacks run asynchronously, so
            // blocked SendAndReceive callers wake up with false.
            lock (_pendingRequests)
            {
                while (TryDequeue(out PendingRequest pr))
                {
                    Logger.Info(_name, "Triggering callback due to disconnect!");
                    pr.TriggerCallback(null);
                }
            }
        }

        private bool Send(string data)
        {
            // Connects lazily: a send on a closed socket first tries Connect and gives up if that
            // fails.
            if (!IsConnected() && !Connect())
                return false;
            if (_verboseLogging)
                Logger.Debug(_name, @"Sending to ePay: '{0}'", data);

            if (_traceComms)
                CommTrace.Invoke(this, new CommTraceEventArgs(data, true));
            return SendBytes(System.Text.Encoding.UTF8.GetBytes(data));
        }

        internal bool Send(ePay.Messages.Internal.IePayRequest request)
        {
            return Send(request.Encode());
        }

        /// <summary>
        /// The callback receives null synchronously on the caller's thread when blocked or when
        /// sending fails; otherwise it runs later on the thread pool with the response, or with
        /// null on timeout or disconnect.
        /// </summary>
        internal void SendAndRegisterAsync(ePay.Messages.Internal.IePayRequest request, Action<IePayResponse> cb, int? timeout = null)
        {
            if (!CanSend())
            {
                Logger.Warning(_name, "Blocked by previous request.");
                cb(null);
                return;
            }
            var pr = new PendingRequest(request, timeout ?? _timeout, true, x => cb(x.Response));

            // Sending and enqueuing under one lock means a fast response makes the receiver wait
            // at TryDequeue until the request is queued, instead of finding the queue empty.
            lock (_pendingRequests)
            {
                if (!Send(request.Encode()))
                {
                    cb(null);
                    return;
                }
                _pendingRequests.Enqueue(pr);
            }
        }

        /// <summary>
        /// Blocks the caller until the receiver, a timeout or a disconnect completes the request;
        /// true only for a non-null response. A null timeout uses the constructor default.
        /// </summary>
        internal bool SendAndReceive(ePay.Messages.Internal.IePayRequest request, out IePayResponse response, int? timeout = null)
        {
            if (!CanSend())
            {
                Logger.Warning(_name, "Blocked by previous request.");
                response = null;
                return false;
            }

            var mre = new System.Threading.ManualResetEvent(false);
            IePayResponse tmprsp = null;
            PendingRequest pr = new PendingRequest(request, timeout ?? _timeout, false, x => 
            {
                tmprsp = x.Response;
                mre.Set();
            });

            lock (_pendingRequests)
            {
                if (!Send(request.Encode()))
                {
                    response = null;
                    return false;
                }

                _pendingRequests.Enqueue(pr);
            }
            // The wait itself has no limit; the request timeout is enforced by the receiver thread
            // expiring the queued request.
            mre.WaitOne();
            response = tmprsp;
            return response != null;
        }

        /// <summary>
        /// Empty queue allows sending. A non-abortable head blocks it. An abortable head gets a
        /// CancelReq, then up to 2000 ms of 10 ms checks for the queue to empty. If it doesn't, a
        /// forced Disconnect fails the queued request, and sending is allowed.
        /// </summary>
        private bool CanSend()
        {
            lock (_pendingRequests)
            {
                if (_pendingRequests.Count() == 0)
                    return true;
                if (!_pendingRequests.Peek().CanBeAborted)
                    return false;
            }
            AbortCurrentCommandInternal();
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 2000)
            {
                if (_pendingRequests.Count() == 0)
                    return true;
                Thread.Sleep(10);
            }
            Logger.Warning(_name, "Abort command not received or not supported. Disconnecting by force!");
            Disconnect();
            return true;
        }

        /// <summary>
        /// Example: a payload of "AB" (41 42) becomes the 5 bytes 02 41 42 03 0A.
        /// </summary>
        private bool SendBytes(byte[] data)
        {
            byte[] completedata = new byte[data.Length + 3];
            completedata[0] = STX;
            Array.Copy(data, 0, completedata, 1, data.Length);
            completedata[data.Length + 1] = ETX;
            completedata[data.Length + 2] = NL;

            if (_verboseLogging)
               Logger.Info(_name, @"Sending {0}: {1}", completedata.Length, BitConverter.ToString(completedata));
            // A partial send returns false; the caller then reports failure instead of queuing the
            // request.
            int sent = _socket.Send(completedata);
            if (sent != completedata.Length)
            {
                Logger.Error(_name, @"Could not send all data. Data.Length = {0}, bytes sent = {1}", completedata.Length, sent);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one byte at a time until a complete frame arrives. The timeout is the allowed gap
        /// between bytes. Silence with nothing read returns null quietly, while a stalled partial
        /// frame also disconnects.
        /// </summary>
        private byte[] ReceiveBytes(int timeout)
        {
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                byte[] buf = new byte[1];
                List<byte> result = new List<byte>();
                while (true)
                {
                    if (timeout > 0 && sw.ElapsedMilliseconds > timeout)
                    {
                        if (result.Count > 0)
                        {
                            Logger.Warning(_name, "Timeout {0} on receive exceeded... At least one byte received: '{1}'.", sw.ElapsedMilliseconds, BitConverter.ToString(result.ToArray()));
                            Disconnect();
                        }
                        return null;
                    }

                    if (_socket == null)
                        return null;

                    // Poll waits at most 1,000,000 microseconds (one second), so the timeout and
                    // socket state are rechecked at least once a second.
                    if (_socket.Poll(1000000, System.Net.Sockets.SelectMode.SelectRead))
                    {
                        if (_socket == null || !_socket.Connected)
                        {
                            Logger.Warning(_name, "After Poll: Socket disconnected.");
                            return null;
                        }
                        // A readable socket that yields no byte means the peer closed the
                        // connection, so the socket is torn down.
                        if (_socket.Receive(buf) != 1)
                        {
                            if (_socket == null || !_socket.Connected)
                            {
                                Logger.Warning(_name, "Receive: Socket disconnected.");
                                return null;
                            }
                            Disconnect();
                            return null;
                        }
                        sw.Restart();
                        result.Add(buf[0]);
                        // A frame ends once it has more than three bytes, begins with STX and ends
                        // with ETX NL. Example: 02 41 03 0A has count 4 and yields the payload 41.
                        if (result.Count > 3 && result[0] == STX && result[result.Count - 2] == ETX && result[result.Count - 1] == NL)
                            break;
                    }
                }
                if (_verboseLogging)
                    Logger.Info(_name, @"Received {0}: {1}", result.ToArray().Length, BitConverter.ToString(result.ToArray()));
                // Drops the leading STX and the trailing ETX and NL, leaving only the payload
                // bytes.
                return result.Skip(1).Take(result.Count - 3).ToArray();
            }
            catch (SocketException seex)
            {
                // 10054 is the Winsock "connection reset by peer" code, logged by message only;
                // every socket error disconnects.
                if (seex.ErrorCode == 10054)
                    Logger.Error(_name, seex.Message + " Disconnecting now.");
                else
                    Logger.Error(_name, "Exception on Receive.", seex);
                Disconnect();
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Exception on Receive.", ex);
                Disconnect();
                return null;
            }
        }

        /// <summary>
        /// Timeout is in milliseconds: -1 waits without limit, other negatives return false at
        /// once, and true needs the socket readable with bytes available.
        /// </summary>
        private static bool PollSocket(ref System.Net.Sockets.Socket socket, int timeout)
        {
            if (timeout == -1)
                return socket.Poll(-1, System.Net.Sockets.SelectMode.SelectRead) && socket.Available > 0;
            if (timeout < 0)
                return false;
            return socket.Poll(timeout * 1000, System.Net.Sockets.SelectMode.SelectRead) && socket.Available > 0;
        }
        #region IDisposable Members

        /// <summary>
        /// Pending requests are failed only when the socket is currently connected.
        /// </summary>
        public void Dispose()
        {
            if (IsConnected())
                Disconnect();
        }

        #endregion

        /// <summary>
        /// Does nothing with an empty queue; otherwise sends CancelReq, and the outcome arrives as
        /// ordinary responses through the receiver.
        /// </summary>
        internal void AbortCurrentCommand()
        {
            lock(_pendingRequests)
            {
                if(_pendingRequests.Count == 0)
                    return;
            }
            Logger.Info(_name, "Aborting... {0} command(s) pending.", _pendingRequests.Count);
            AbortCurrentCommandInternal();
        }

        private void AbortCurrentCommandInternal()
        {
            // The cancel request is sent without being queued, so whatever the terminal replies is
            // matched to the request already at the head of the queue.
            Send(new CancelReq());
        }
    }
}
