using System;
using System.IO;

namespace MW2.Managers
{
    /// <summary>
    /// Byte buffer with Java's NIO semantics over a fixed array: bytes are written into
    /// [position, limit), flip turns the written part into the readable part, mark/reset rewind
    /// a read, compact keeps the unread bytes at the front for more writing.
    /// </summary>
    public class ByteBuffer
    {
        private readonly byte[] buffer;
        private int bufferPosition;
        private int bufferLimit;
        private int bufferMark = -1;

        public ByteBuffer(int capacity)
        {
            this.buffer = new byte[capacity];
            this.bufferLimit = capacity;
        }

        public byte[] array()
        {
            return this.buffer;
        }

        /// <summary>
        /// The buffer owns its whole array, so its data starts at 0.
        /// </summary>
        public int arrayOffset()
        {
            return 0;
        }

        public int position()
        {
            return this.bufferPosition;
        }

        /// <summary>
        /// A mark beyond the new position is dropped.
        /// </summary>
        public void position(int newPosition)
        {
            if (newPosition < 0 || newPosition > this.bufferLimit)
                throw new ArgumentOutOfRangeException("newPosition");
            this.bufferPosition = newPosition;
            if (this.bufferMark > newPosition)
                this.bufferMark = -1;
        }

        public int remaining()
        {
            return this.bufferLimit - this.bufferPosition;
        }

        public bool hasRemaining()
        {
            return this.bufferPosition < this.bufferLimit;
        }

        public void flip()
        {
            this.bufferLimit = this.bufferPosition;
            this.bufferPosition = 0;
            this.bufferMark = -1;
        }

        public void mark()
        {
            this.bufferMark = this.bufferPosition;
        }

        public void reset()
        {
            if (this.bufferMark < 0)
                throw new InvalidOperationException("No mark set");
            this.bufferPosition = this.bufferMark;
        }

        /// <summary>
        /// Moves the unread bytes to the start and makes the rest writable again: e.g. 3 unread
        /// bytes at 10..12 go to 0..2 and the position becomes 3.
        /// </summary>
        public void compact()
        {
            var count = this.remaining();
            Buffer.BlockCopy(this.buffer, this.bufferPosition, this.buffer, 0, count);
            this.bufferPosition = count;
            this.bufferLimit = this.buffer.Length;
            this.bufferMark = -1;
        }

        public void clear()
        {
            this.bufferPosition = 0;
            this.bufferLimit = this.buffer.Length;
            this.bufferMark = -1;
        }

        /// <summary>
        /// Reads length bytes into destination at offset; fewer remaining bytes throw and read
        /// nothing.
        /// </summary>
        public void get(byte[] destination, int offset, int length)
        {
            if (length > this.remaining())
                throw new EndOfStreamException("Available: " + this.remaining() + " expected: " + length);
            Buffer.BlockCopy(this.buffer, this.bufferPosition, destination, offset, length);
            this.bufferPosition += length;
        }
    }
}
