using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace EtiVo.Lib
{
	/// <summary>
	/// The folks at .Net like to use the blocking socket read all over the place.
    /// Why NASA puts up with this sort of thing I do not know
    /// but it could easily lead to a hung server thread if our source
    /// does not have the courtesty to close the connection afterwards, which
    /// is likely the case.
	/// </summary>
	public class SafeTextReader : TextReader
    {
        #region Members
        // which 8k block doggy
        private const int BufferSize = 8192;
        // 20 second timeout
        private const int Timeout = 20000;

        // the base stream
        private NetworkStream m_base = null;

        // the buffer holder
        private byte[] m_buffer = new byte[BufferSize];
        // head of the sliding window
        private int m_bufferHead = 0;
        // tail of the sliding window
        private int m_bufferTail = 0;
        #endregion
        #region Constructors
        /// <summary>
        /// The reader holds the stream and closes it when disposed.
        /// </summary>
        public SafeTextReader(NetworkStream networkStream)
        {
            m_base = networkStream;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Number of bytes waiting in the ring buffer. When the tail has wrapped past the head,
        /// BufferSize is added: for example head 8000 and tail 100 gives 100 - 8000 + 8192 = 292.
        /// </summary>
        private int UsedSpace
        {
            get
            {
                int used = m_bufferTail - m_bufferHead;
                if (used < 0)
                    used += BufferSize;

                return used;
            }
        }
        private int AvailableSpace
        {
            get
            {
                return BufferSize - UsedSpace;
            }
        }
        #endregion
        #region Member methods
        /// <summary>
        /// Does not check for an empty buffer; call it only when UsedSpace &gt; 0.
        /// </summary>
        private byte UnsafeReadByte()
        {
            byte b = m_buffer[m_bufferHead];
            m_bufferHead++;
            if (m_bufferHead == BufferSize)
                m_bufferHead = 0;
            return b;
        }
        private void AddByte(byte b)
        {
            // A full ring holds BufferSize bytes, and then tail equals head, the same as an empty
            // ring.
            if (AvailableSpace == 0)
                throw new InvalidOperationException("Internal buffer full.");
            UnsafeAddByte(b);
        }
        /// <summary>
        /// Does not check for space, so writing into a full ring overwrites unread bytes.
        /// </summary>
        private void UnsafeAddByte(byte b)
        {
            m_buffer[m_bufferTail] = b;
            m_bufferTail++;
            if (m_bufferTail == BufferSize)
                m_bufferTail = 0;
        }
        private void CopyFrom(byte[] buffer, int offset, int count)
        {
            if (count > AvailableSpace)
                throw new InvalidOperationException("Internal buffer full.");

            for (int i = offset; i < offset + count; i++)
                UnsafeAddByte(buffer[i]);
        }
        /// <summary> Just xposes the stream </summary>
        protected NetworkStream Base
        {
            get { return m_base; }
        }
        /// <summary> Leaves the base open, Dispose closes it </summary>
        public override void Close()
        {
        }
        /// <summary> Closes the base stream</summary>
        protected override void Dispose(bool disposing)
        {
            if (Base != null)
            {
                if (disposing)
                {
                    Base.Close();
                    m_base = null;
                }
            }

            base.Dispose( disposing );
        }
        /// <summary> Peek the next char </summary>
        public override int Peek()
        {
            // The peeked byte stays in the buffer, so the next Read returns it.
            if (UsedSpace > 0) return m_buffer[m_bufferHead];

            // sucks to be .Net
            if (Base.DataAvailable)
            {
                // Reads a single byte only when data is already waiting, so Peek does not block.
                UnsafeAddByte((byte)Base.ReadByte());
                return m_buffer[m_bufferHead];
            }

            // TextReader.Peek returns -1, meaning nothing is available now, not end of stream.
            return base.Peek();
        }
        /// <summary> Read the next from the base</summary>
        public override int Read()
        {
            // Returns a byte buffered by Peek first, else waits for the next one from the stream.
            if (UsedSpace > 0) return UnsafeReadByte();

            char[] c = new char[1];
            return Read(c, 0, 1) > 0 ? c[0] : -1;
        }
        /// <summary> wait for timeout or pipe break </summary>
        public override int Read(char[] buffer, int index, int count)
        {
            // At most one char is returned per call, whatever count the caller asked for.
            count = 1;
            if (UsedSpace > 0)
            {
                buffer[index] = (char)UnsafeReadByte();
                return 1;
            }


            if (!Base.DataAvailable)
            {
                // Polls once a second until data arrives or about 20 seconds pass, so a silent
                // peer cannot block the thread forever.
                int start;
                int current;
                int diff;
                
                start = Environment.TickCount;
                do
                {
                    current = Environment.TickCount;
                    diff = current - start;
                    // Handles the wrap of Environment.TickCount, which goes negative after about
                    // 24.9 days of uptime.
                    if (diff < 0)
                        diff += int.MaxValue;

                    Thread.Sleep(1000);
                }
                while (diff < Timeout && !Base.DataAvailable);

                // Uses > where the loop ends on >=, so a wait of exactly 20000 ms does not throw
                // and falls through to the blocking Read.
                if (diff > Timeout && !Base.DataAvailable)
                    throw new ApplicationException("Timeout in SafeTextReader read.");
            }

            byte[] b = new byte[]{0};
            // Base.Read returns 0 when the peer has closed the connection, and that 0 passes to
            // the caller.
            count = Base.Read(b, 0, 1);
            if (count > 0) buffer[index] = (char)b[0];
            return count;
        }
        /// <summary> SAE</summary>
        public override int ReadBlock(char[] buffer, int index, int count)
        {
            // Read returns at most one char, so it is called until count chars or the end.
            int read = 0, n;
            while (read < count && (n = Read(buffer, index + read, count - read)) > 0)
                read += n;
            return read;
        }
        /// <summary> Not Supported</summary>
        public override String ReadLine()
        {
            throw new NotSupportedException("ReadLine not supported");
        }
        /// <summary> Not Supported</summary>
        public override String ReadToEnd()
        {
            throw new NotSupportedException("ReadLine not supported");
        }
        #endregion
	}

}
