/*
 * Keeps one TCP connection to the game server and moves Message objects between it and
 * MultiplayerManager. Connect starts a blocking connect on its own thread and a 10-second timeout
 * timer. The result callback runs on the Unity main thread through the task queue that Update
 * drains; on success it starts a writer thread and the asynchronous read loop, then sends a
 * Connect message with a token. DoRead parses incoming frames into a locked queue, and Update
 * passes them to MultiplayerManager. Outgoing messages are serialized and handed to the writer
 * thread. Disconnects reach MultiplayerManager as a synthetic "Int.onDisconnect" message.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using MW2.Extensions;
using MW2.ServerApi;
using Timer=System.Timers.Timer;
using MW2.Managers.Multiplayer;
using UnityEngine;

namespace MW2.Managers
{
    public class TcpConnector : MonoBehaviour
    {
        /// <summary>
        /// Replaced on every Connect. Asynchronous callbacks compare their AsyncState with this
        /// field so that results from an earlier client are recognised as stale.
        /// </summary>
        private TcpClient client;
        private System.Timers.Timer timerConnecting;
        private NetworkStream stream;

        private const int READ_BUFFER_SIZE = 4096;
        /// <summary>
        /// Holds received bytes between reads, so a frame split across two reads can be completed
        /// on a later read.
        /// </summary>
        private ByteBuffer bb = new ByteBuffer(READ_BUFFER_SIZE);
        /// <summary>
        /// Set by the connect thread and read on the main thread through IsConnected.
        /// </summary>
        private bool endConnected = false;
        private bool debugNet = false;
        /// <summary>
        /// Filled from the read-callback thread and drained in Update, so every access takes a lock
        /// on it.
        /// </summary>
        private Queue<Message> inMessageQueue = new Queue<Message>();
        /// <summary>
        /// Used only when the board's delayTcp option is on. It holds messages in enqueue order
        /// until their debugTime has passed.
        /// </summary>
        private Queue<Message> outQueue = new Queue<Message>();

        private string logName = "game";

        /// <summary>
        /// Every path that invokes this callback then sets it to null, so only the first outcome
        /// (success, failure or timeout) reaches it.
        /// </summary>
        private Action<bool> onResult;
        private Thread thread;
        // обеспечивает потокобезопасное ставлянье сообщений в очередь
        private BlockingQueue<MemoryStream> writerQueue;
        // обрабатывает очередь сообщений
        private Thread writerThread;
        /// <summary>
        /// A sentinel compared by reference. When the writer thread dequeues it, the thread closes
        /// its stream and client and exits.
        /// </summary>
        private static readonly MemoryStream writerCloseTag = new MemoryStream(1);
        /// <summary>
        /// Actions posted from the connect, timer and read threads that must run on the Unity main
        /// thread.
        /// </summary>
        private ConcurrentQueue<Action> tasks = new ConcurrentQueue<Action>();

        private void ExecOnMainThread(Action task) {
            tasks.Enqueue(task);
        }

        /// <summary>
        /// Queued tasks run first, so a connection result takes effect before the messages that
        /// follow it. The lock is released before ProcessMessage, so the read thread can keep
        /// adding messages while each one is handled.
        /// </summary>
        public void Update() {
            // Код, запущенный в потоках TcpConnector не подходит для традиционного выполнения в главном потоке
            // Запиливать логику в onConnect() тоже не очень удобно
            Action action;
            while (this.tasks.TryDequeue(out action)) {
                action();
            }
            while (true)
            {
                bool isEmpty;
                lock (this.inMessageQueue)
                {
                    isEmpty = this.inMessageQueue.Count == 0;
                }
                if (isEmpty)
                    break;

                Message message;
                lock (this.inMessageQueue)
                {
                    message = this.inMessageQueue.Dequeue();
                }

                BaseManager<MultiplayerManager>.instance.ProcessMessage(message);
            }

            long tm = GetСurrentMilliseconds();
            // Stops at the first message that is not yet due, even if messages behind it are due.
            while (outQueue.Count > 0 && outQueue.Peek().debugTime < tm) {
                Message msg = this.outQueue.Dequeue();
                SendNow(msg);
            }
        }

        public bool IsConnected() {
            return this.endConnected;
        }

        public void Connect(string host, int port)
        {
            // Closing first sends the previous writer thread its close tag and drops the old
            // client, so late callbacks from that client fail the AsyncState check.
            if (client != null)
                Close();
            this.writerQueue = new BlockingQueue<MemoryStream>();
            client = new TcpClient();
            client.NoDelay = true;
            // Called after the client is created, because setReceiveTimeout does nothing while the
            // client is null.
            setReceiveTimeout(60000);
            client.SendTimeout = 10000;

            endConnected = false;

            onResult = (bool r) =>
            {
                // Checks again because a timeout or Close between the connect and this main-thread
                // callback may have cleared the client or stream.
                if (r && this.client != null && this.stream != null) {
                    this.writerThread = new Thread(() => { this.WriterThreadMain(this.client, this.stream, this.writerQueue); });
                    this.writerThread.Start();
                    // Reads into the free part of bb; from then on DoRead re-arms itself after
                    // each read.
                    this.stream.BeginRead(bb.array(), bb.arrayOffset() + bb.position(), bb.remaining(), DoRead, this.client);
                    MsgConnect();
                } else {
                    // if fail, Int.onDisconnect handled in MultiplayerManager
                    SendIntDisconnect();
                }
            };

            TimerDispose();
            // If the connect has not finished within 10000 ms, OnConnectTimeout disconnects and
            // reports failure. Elapsed fires on a thread-pool thread.
            timerConnecting = new Timer(10000);
            timerConnecting.Elapsed += OnConnectTimeout;
            timerConnecting.Start();

            BeginConnectThread(host, port);
        }

        public void setReceiveTimeout(int timeout)
        {
            if (this.client == null) {
                return;
            }

            this.client.ReceiveTimeout = timeout;
        }

        /// <summary>
        /// Both connect outcomes call this so the timeout cannot fire after a result has already
        /// been reported.
        /// </summary>
        private void TimerDispose()
        {
            if (timerConnecting != null)
                timerConnecting.Dispose();
            timerConnecting = null;
        }

        /// <summary>
        /// A synchronous failure here is reported straight to onResult on the calling thread.
        /// DoСonnect instead routes its result through the main-thread queue.
        /// </summary>
        private void BeginConnectNative(string host, int port)
        {
            try {
                client.BeginConnect(host, port, DoСonnect, client);
            } catch (Exception) {
                // здесь первый сбой возможен если нет сети или адрес хоста невалидный,
                // потому синхронно ловим сбои и затем и асинхронно
                TimerDispose();
                // if fail, Int.onDisconnect handled in MultiplayerManager
                if (onResult != null)
                    onResult(false);
                onResult = null;
            }
        }

        private void DoСonnect(IAsyncResult ar)
        {
            try {
                // A result from a replaced client only closes that old client and reports nothing.
                if (client != ar.AsyncState) {
                    ((TcpClient)ar.AsyncState).Close();
                    return;
                }
                TimerDispose();

                client.EndConnect(ar);
                outQueue.Clear(); // clear out queue after reconnect. Out message often are game move command
                stream = client.GetStream();

                endConnected = true; // connected to Listener, but not to GameRoom yet

                ExecOnMainThread(() => {
                    if (onResult != null) {
                        onResult(true);
                    }
                    onResult = null;
                });

            }
            catch (Exception)
            {
                ExecOnMainThread(() => {
                    // if fail, Int.onDisconnect handled in MultiplayerManager
                    SendIntDisconnect(ar);
                    if (onResult != null) {
                        onResult(false);
                    }
                    onResult = null;
                });
            }
        }

        /// <summary>
        /// Lets go of a connect thread still in progress: Connect has closed the old client first,
        /// so that thread's blocking connect throws and the thread ends.
        /// </summary>
        private void CloseThread() {
            thread = null;
        }

        private void BeginConnectThread(string host, int port) {
            // дождаться прошлого потока может быть необходимо после быстрого реконнекта
            if (thread != null) {
                CloseThread();
            }
            thread = new Thread(() => {ConnectThread(host, port); });
            thread.Start();
        }

        /// <summary>
        /// Runs on its own thread so the blocking Connect does not stall the game. On success it
        /// repeats DoСonnect's steps; on failure it sets the client to null, after which SendData
        /// drops messages.
        /// </summary>
        private void ConnectThread(string host, int port)
        {
            try {
                client.Connect(host, port);

                TimerDispose();
                outQueue.Clear(); // clear out queue after reconnect. Out message often are game move command

                stream = client.GetStream();

                endConnected = true; // connected to Listener, but not to GameRoom yet

                ExecOnMainThread(() => {
                    if (onResult != null) {
                        onResult(true);
                    }
                    onResult = null;
                });

            } catch (Exception) {
                TimerDispose();
                client = null;

                // if fail, Int.onDisconnect handled in MultiplayerManager
                ExecOnMainThread(() => {
                    if (onResult != null) {
                        onResult(false);
                    }
                    onResult = null;
                });
            }
            thread = null;
        }

        /// <summary>
        /// Ignores ticks from a timer that has already been replaced. Disconnect queues
        /// Int.onDisconnect before the failure result is posted to the main thread.
        /// </summary>
        private void OnConnectTimeout(object sender, ElapsedEventArgs e)
        {
            if (sender != timerConnecting)
                return;
            TimerDispose();
            Disconnect();

            ExecOnMainThread(() => {
                if (onResult != null)
                    onResult(false);
                onResult = null;
            });
        }

        /// <summary>
        /// A stale result only closes its own client, so no disconnect is reported for the current
        /// connection.
        /// </summary>
        private void SendIntDisconnect(IAsyncResult ar)
        {
            if (client != ar.AsyncState) {
                ((TcpClient)ar.AsyncState).Close();
                return;
            }
            Disconnect();
        }

        /// <summary>
        /// Close sets client to null, so a second call reports nothing more.
        /// </summary>
        public void Disconnect()
        {
            if (this.client != null)
            {
                SendIntDisconnect();
                Close();
            }
        }

        /// <summary>
        /// Puts the event into the incoming queue, so MultiplayerManager receives it through Update
        /// in order with server messages.
        /// </summary>
        private void SendIntDisconnect()
        {
            Message msg = new Message("Int.onDisconnect", string.Empty);
            lock (this.inMessageQueue)
            {
                this.inMessageQueue.Enqueue(msg);
            }
        }

        public void MsgConnect()
        {
            SendData(new Message("Connect", BaseManager<NetworkManager>.instance.connector.GetToken()));
        }

        public void MsgPing(long currentMs)
        {
            string json = currentMs.ToString();
            // The payload is the millisecond value written as decimal text.
            SendData(new Message("Ping", string.Empty + json));
        }

        public void Close(bool immediately=true, Action callback=null) {

            endConnected = false;

            // The writer thread finishes the items queued before the tag, then closes the stream
            // and client itself.
            if (writerThread != null) {
                this.writerQueue.Enqueue(writerCloseTag);
                this.writerThread = null;
                this.writerQueue = null;
            }
            if (thread != null)  {
                CloseThread();
            }
            stream = null;
            client = null;

            // The callback runs synchronously before Close returns.
            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Runs on a callback thread. A read that returns 0 bytes, or any exception, is reported as
        /// a disconnect and ends the read loop.
        /// </summary>
        private void DoRead(IAsyncResult ar)
        {
            try {
                if (client != ar.AsyncState) {
                    SendIntDisconnect(ar); // it's can be fake disconnect event after reconnect
                    return;
                }

                int readed = stream.EndRead(ar);
                // Appends by moving the position past the newly written bytes.
                if (readed > 0)
                    bb.position(bb.position() + readed);
                if (debugNet) {
                }

                if (readed < 1) {
                    SendIntDisconnect(ar);
                    return;
                }

                // Switches bb from filling to reading the bytes received so far.
                bb.flip();
                try {
                    while (bb.hasRemaining()) {
                        // Marks the start of each frame. Example: 10 bytes arrive and the first
                        // frame takes 7 (prefix 2, "ab", prefix 2, one payload byte). Reading the
                        // second frame throws, reset returns to position 7, and compact moves the
                        // 3 leftover bytes to the front for the next read to extend.
                        bb.mark();
                        Message msg = Message.ReadFromBuffer(bb);
                        msg.debugTime = this.GetСurrentMilliseconds();
                        lock (inMessageQueue) {
                            inMessageQueue.Enqueue(msg);
                        }
                    }
                } catch (EndOfStreamException) {
                    bb.reset();
                }

                if (bb.hasRemaining())
                    bb.compact();
                else
                    bb.clear();

                stream.BeginRead(bb.array(), bb.arrayOffset() + bb.position(), bb.remaining(), DoRead, client);
            } catch (Exception) {
                SendIntDisconnect(ar);
            }
        }

        /// <summary>
        /// Returns the local clock from the time sync client, not the estimated server time.
        /// </summary>
        public long GetСurrentMilliseconds()
        {
            return BaseManager<NetworkManager>.instance.timeSyncClient.GetLocalTime();
        }

        public void SendData(Message msg)
        {
            if (this.client == null) {
                return;
            }

            // A debug option: messages wait in outQueue for delayMs and are sent later by Update.
            if (BaseManager<NetworkManager>.instance.board.delayTcp) {
                msg.debugTime = this.GetСurrentMilliseconds() + BaseManager<NetworkManager>.instance.board.delayMs;
                outQueue.Enqueue(msg);
            } else {
                this.SendNow(msg);
            }
        }

        /// <summary>
        /// Serializes on the calling thread; the writer thread performs the actual socket write.
        /// </summary>
        private void SendNow(Message msg) {
            MemoryStream memStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memStream);
            msg.WriteToStream(writer);
            this.writerQueue.Enqueue(memStream);
        }

        /// <summary>
        /// Client, stream and queue are passed in at start, so a writer thread keeps using its own
        /// connection after a reconnect until it dequeues its close tag.
        /// </summary>
        private void WriterThreadMain(TcpClient client, NetworkStream stream, BlockingQueue<MemoryStream> queue)
        {
            // Loop indefinitely
            while (true)
            {
                // Get the next item from the queue and write it to the
                // Write the response string to the TCP stream and flush the output buffer
                MemoryStream item = queue.Dequeue();
                if (item == writerCloseTag)
                {
                    try {
                        stream.Close();
                        client.Close();
                    } catch (System.ObjectDisposedException) {}
                    break;
                }
                try {
                    stream.Write(item.GetBuffer(), 0, (int)item.Length);
                    // Flushes only when no further item is queued at that moment, so a burst of
                    // messages is flushed once.
                    if (queue.Count == 0) {
                        stream.Flush();
                    }
                } catch (System.ObjectDisposedException) {
                } catch (IOException) {
                    stream.Close();
                    client.Close();
                    break;
                }
            }
        }

        /// <summary>
        /// Ids start at 1; 0 stays free for messages without a channel, since Message writes only
        /// an idx above 0.
        /// </summary>
        private int channelIds = 0;
        public int CreateChannel()
        {
            return ++channelIds;
        }
    }
}
