/*
 * Serializes socket messages into a growable byte array and parses received frames back, with one
 * write cursor and one read cursor over the same array. Writers get a slice from Reserve, which
 * doubles the array until the value fits; readers get a slice from Take, which refuses to go past
 * the written length. Allocate(int) starts an empty buffer for a message's Serialize,
 * Allocate(byte[]) wraps a whole received frame for Deserialize, and ToArray copies out only the
 * written bytes.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace ProtoLib
{
    // Binary buffer of the socket messages: big-endian numbers, strings as an
    // unsigned 16-bit byte length followed by UTF-8.
    public class ByteBuffer
    {
        private byte[] m_Buffer;
        /// <summary>
        /// Next byte to read; Take keeps it at or below m_nWritePos.
        /// </summary>
        private int m_nReadPos;
        /// <summary>
        /// End of the valid data: bytes written so far, or the full length of a wrapped frame.
        /// </summary>
        private int m_nWritePos;

        private ByteBuffer(byte[] buf, int length)
        {
            m_Buffer = buf;
            m_nReadPos = 0;
            m_nWritePos = length;
        }

        // an empty buffer to write into (grows as needed)
        public static ByteBuffer Allocate(int capacity)
        {
            // The floor of 16 keeps the doubling in Reserve away from zero, where capacity * 2
            // would stay 0 and the loop would never end.
            return new ByteBuffer(new byte[Math.Max(capacity, 16)], 0);
        }

        // a buffer to read a received frame from
        public static ByteBuffer Allocate(byte[] buf)
        {
            if (buf == null)
            {
                // A null frame becomes empty, so the first read throws EndOfStreamException
                // instead of a null reference.
                buf = new byte[0];
            }
            // The array is wrapped, not copied; changing it afterwards changes what is read.
            return new ByteBuffer(buf, buf.Length);
        }

        public int Length
        {
            get { return m_nWritePos; }
        }

        public int ReadableBytes
        {
            get { return m_nWritePos - m_nReadPos; }
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[m_nWritePos];
            Buffer.BlockCopy(m_Buffer, 0, bytes, 0, m_nWritePos);
            return bytes;
        }

        // ---------- write ----------

        private Span<byte> Reserve(int size)
        {
            // Example: a 16-byte array with 14 bytes written and a 4-byte int to add gives 18 >
            // 16, so capacity doubles to 32 and Array.Resize keeps the first 14 bytes.
            if (m_nWritePos + size > m_Buffer.Length)
            {
                int capacity = m_Buffer.Length * 2;
                while (capacity < m_nWritePos + size)
                {
                    capacity *= 2;
                }
                Array.Resize(ref m_Buffer, capacity);
            }
            Span<byte> span = new Span<byte>(m_Buffer, m_nWritePos, size);
            m_nWritePos += size;
            return span;
        }

        public void WriteByte(byte value)
        {
            Reserve(1)[0] = value;
        }

        public void WriteBool(bool value)
        {
            Reserve(1)[0] = (byte)(value ? 1 : 0);
        }

        public void WriteShort(short value)
        {
            BinaryPrimitives.WriteInt16BigEndian(Reserve(2), value);
        }

        public void WriteInt(int value)
        {
            BinaryPrimitives.WriteInt32BigEndian(Reserve(4), value);
        }

        public void WriteLong(long value)
        {
            BinaryPrimitives.WriteInt64BigEndian(Reserve(8), value);
        }

        public void WriteFloat(float value)
        {
            BinaryPrimitives.WriteSingleBigEndian(Reserve(4), value);
        }

        public void WriteString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // The length prefix is an unsigned 16-bit value, so more than 65535 UTF-8 bytes cannot
            // be framed; the limit counts bytes, and Chinese text takes three per character.
            if (bytes.Length > ushort.MaxValue)
            {
                throw new ArgumentException("string too long for the protocol: " + bytes.Length + " bytes");
            }
            BinaryPrimitives.WriteUInt16BigEndian(Reserve(2), (ushort)bytes.Length);
            WriteBytes(bytes);
        }

        public void WriteBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return;
            }
            bytes.CopyTo(Reserve(bytes.Length));
        }

        // ---------- read ----------

        private ReadOnlySpan<byte> Take(int size)
        {
            // Checks against the written length, not the array size, so the unused tail of a grown
            // array is never read.
            if (m_nReadPos + size > m_nWritePos)
            {
                throw new EndOfStreamException("ByteBuffer: need " + size + " bytes at " + m_nReadPos + ", frame has " + m_nWritePos);
            }
            ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(m_Buffer, m_nReadPos, size);
            m_nReadPos += size;
            return span;
        }

        public byte ReadByte()
        {
            return Take(1)[0];
        }

        public bool ReadBool()
        {
            return Take(1)[0] != 0;
        }

        public short ReadShort()
        {
            return BinaryPrimitives.ReadInt16BigEndian(Take(2));
        }

        public int ReadInt()
        {
            return BinaryPrimitives.ReadInt32BigEndian(Take(4));
        }

        public long ReadLong()
        {
            return BinaryPrimitives.ReadInt64BigEndian(Take(8));
        }

        public float ReadFloat()
        {
            return BinaryPrimitives.ReadSingleBigEndian(Take(4));
        }

        public string ReadString()
        {
            // The length comes first, so a length of 0 yields an empty string, never null.
            int length = BinaryPrimitives.ReadUInt16BigEndian(Take(2));
            return Encoding.UTF8.GetString(Take(length));
        }

        public byte[] ReadBytes(int count)
        {
            return Take(count).ToArray();
        }
    }
}
