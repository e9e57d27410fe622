/*
 * Represents a network message made of two UTF-8 strings, a function name and a payload, and
 * converts it to and from a length-prefixed binary form. Each string is preceded by a 16-bit
 * big-endian byte count. Writing reverses the BitConverter bytes on little-endian machines, and
 * reading reverses them back. A positive channel index travels after a comma at the end of the
 * function name and is split off again on read. The reading methods throw EndOfStreamException
 * when too few bytes are available, so a caller can rewind a partly received buffer and retry once
 * more data arrives.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace MW2.Managers
{
    public class Message
    {
        /// <summary>
        /// A value of 0 means the message has no channel; only values above 0 are written into the
        /// function name.
        /// </summary>
        public readonly int idx = 0;

        public Message(int idx, string func, string msg)
        {
            this.idx = idx;
            this.func = func;
            this.msg = msg;
        }

        public Message(string func, string msg): this(0, func, msg)
        {
        }

        public string func { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// TcpConnector sets this to the receive time for incoming messages, and to the due send
        /// time for outgoing messages it delays.
        /// </summary>
        internal long debugTime { get; set; }

        public static Message ReadFromStream(BinaryReader reader)
        {
            UInt16 len;

            byte[] arr = read(reader, 2);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(arr);
            // Example: the bytes 0x00 0x05 give a length of 5 on any machine, because the array is
            // reversed first on little-endian hardware.
            len = BitConverter.ToUInt16(arr, 0);
            arr = read(reader, len);
            string func = Encoding.UTF8.GetString(arr, 0, len);

            arr = read(reader, 2);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(arr);
            len = BitConverter.ToUInt16(arr, 0);
            arr = read(reader, len);
            string msg = Encoding.UTF8.GetString(arr, 0, len);

            return decodeIdxMessage(func, msg);
        }

        /// <summary>
        /// Same layout as ReadFromStream. If the data runs out partway through, the bytes already
        /// read stay consumed, so the caller must mark the buffer before calling and reset it on
        /// EndOfStreamException.
        /// </summary>
        public static Message ReadFromBuffer(ByteBuffer bb)
        {
            UInt16 len;

            byte[] arr = read(bb, 2);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(arr);
            len = BitConverter.ToUInt16(arr, 0);
            arr = read(bb, len);
            string func = Encoding.UTF8.GetString(arr, 0, len);

            arr = read(bb, 2);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(arr);
            len = BitConverter.ToUInt16(arr, 0);
            arr = read(bb, len);
            string msg = Encoding.UTF8.GetString(arr, 0, len);

            return decodeIdxMessage(func, msg);
        }

        /// <summary>
        /// Example: "Ping,3" becomes func "Ping" with idx 3. Only the second comma-separated part
        /// is parsed and any later parts are dropped. A non-numeric second part makes int.Parse
        /// throw FormatException.
        /// </summary>
        static Message decodeIdxMessage(string func, string msg)
        {
            string[] arr = func.Split(',');
            if (arr.Length > 1)
            {
                // to support multiple network channels and callbacks
                int idx = int.Parse(arr[1]);
                string newFunc = arr[0];
                return new Message(idx, newFunc, msg);
            }
            return new Message(func, msg);
        }

        public static byte[] read(ByteBuffer bb, int len)
        {
            // The check happens before anything is read, so on a short buffer the position stays
            // where it was.
            if (bb.remaining() < len)
                throw new EndOfStreamException("Available: " + bb.remaining() + " expected: " + len);

            byte[] res = new byte[len];
            bb.get(res, 0, len);
            return res;
        }

        public static byte[] read(BinaryReader reader, int len)
        {
            byte[] res = reader.ReadBytes(len);
            // ReadBytes returns fewer bytes at end of stream instead of failing, so the shortfall
            // is turned into an exception here.
            if (res.Length != len)
                throw new EndOfStreamException("Read: " + res.Length + " expected: " + len);
            return res;
        }

        public void WriteToStream(BinaryWriter writer)
        {
            int len;
            byte[] arr;
            // An idx of zero or below writes the bare name, which reads back as idx 0.
            if (idx > 0)
            {
                // to support multiple network channels and callbacks
                arr = Encoding.UTF8.GetBytes(this.func + ',' + this.idx);
            }
            else
            {
                arr = Encoding.UTF8.GetBytes(this.func);
            }
            len = arr.GetLength(0);
            // The limit applies to the UTF-8 byte count, not the character count, and rejects
            // anything of 32768 bytes or more.
            if (len >= 1 << 15)
                throw new Exception("Net packet is too big");
            byte[] lenArr = BitConverter.GetBytes((UInt16)len);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lenArr);
            writer.Write(lenArr);
            writer.Write(arr);

            arr = Encoding.UTF8.GetBytes(this.msg);
            len = arr.GetLength(0);
            if (len >= 1 << 15)
                throw new Exception("Net packet is too big");
            lenArr = BitConverter.GetBytes((UInt16)len);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lenArr);
            writer.Write(lenArr);
            writer.Write(arr);
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Takes two characters per byte; a string of odd length makes the final Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }
    }
}
