// Stand-in for the window framework (UnityEngine.UI.Windows): its TCP message client. A frame on the wire is a
// 4-byte big-endian length of what follows, a 2-byte big-endian message type, then the payload. Connecting and
// reading run on background threads; the connect callback and onRecMsg run on the caller's thread in ReceiveMsg,
// and Connected() turns true as the connect callback runs.
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.UI.Windows.Extensions.Net {

    public class NetClient {

        public Action<short, byte[]> onRecMsg;

        private string clientName = "net";
        private TcpClient client;
        private NetworkStream stream;
        private readonly ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();
        private readonly object sendLock = new object();

        public void SetName(string name) {

            this.clientName = name;

        }

        public bool Connected() {

            var c = this.client;
            return c != null && c.Connected == true && this.stream != null;

        }

        public void Connect(string host, int port, Action<bool> onResult) {

            this.Close();
            var c = new TcpClient();
            this.client = c;
            new Thread(() => {

                NetworkStream s = null;
                try {
                    c.Connect(host, port);
                    s = c.GetStream();
                } catch (Exception e) {
                    Debug.LogWarning(string.Format("{0}: cannot connect to {1}:{2}: {3}", this.clientName, host, port, e.Message));
                }
                this.received.Enqueue(() => {
                    // Closed (or reconnected) meanwhile: the attempt failed.
                    var ok = (s != null && this.client == c);
                    if (ok == true) this.stream = s;
                    if (onResult != null) onResult(ok);
                });
                if (s != null) this.Read(c, s);

            }) { IsBackground = true, Name = this.clientName }.Start();

        }

        public void SendMsg(short type, byte[] data) {

            var s = this.stream;
            if (s == null) return;
            data = data ?? new byte[0];
            var frame = new byte[6 + data.Length];
            WriteInt(frame, 0, data.Length + 2);
            frame[4] = (byte)(type >> 8);
            frame[5] = (byte)type;
            Buffer.BlockCopy(data, 0, frame, 6, data.Length);
            try {
                lock (this.sendLock) s.Write(frame, 0, frame.Length);
            } catch (Exception e) {
                Debug.LogWarning(this.clientName + ": send failed: " + e.Message);
                this.Close();
            }

        }

        /// <summary>Hands every message received since the last call to onRecMsg, in order.</summary>
        public void ReceiveMsg() {

            while (this.received.TryDequeue(out var action) == true) action();

        }

        public void Close() {

            var c = this.client;
            this.client = null;
            this.stream = null;
            if (c != null) c.Close();

        }

        private void Read(TcpClient c, NetworkStream s) {

            try {
                var head = new byte[4];
                while (ReadExactly(s, head, 4) == true) {
                    int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                    if (length < 2) break;
                    var body = new byte[length];
                    if (ReadExactly(s, body, length) == false) break;
                    var type = (short)((body[0] << 8) | body[1]);
                    var payload = new byte[length - 2];
                    Buffer.BlockCopy(body, 2, payload, 0, payload.Length);
                    this.received.Enqueue(() => { if (this.onRecMsg != null) this.onRecMsg(type, payload); });
                }
            } catch (Exception) {
            }
            if (this.client == c) this.Close();

        }

        private static bool ReadExactly(NetworkStream s, byte[] buffer, int count) {

            int read = 0;
            while (read < count) {
                int n = s.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;

        }

        private static void WriteInt(byte[] buffer, int offset, int value) {

            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;

        }

    }

}
