/*
 * Reads and writes primitive values in a byte array through a moving cursor: PacketParser decodes
 * shorts, ints, length-prefixed UTF-8 strings and floats, and PacketPacker encodes the same
 * layout, so values written by one are read back by the other with matching calls in the same
 * order. Both share BaseParser's buffer and cursor, and a static byte-order mode that the first
 * constructed instance detects from how the host lays out a uint in memory. Integer byte order
 * follows that mode, while floats use the host's native order.
 */
using UnityEngine;

namespace SOLVATOR
{
    /**
     * @brief 数据解析类的基类
     * 处理字节序问题
     */
    public class BaseParser
    {
        //统一用小端
        protected static int s_byteOrder = 0;
        /// <summary>
        /// The array is held by reference, so reads and writes go straight into the caller's
        /// buffer.
        /// </summary>
        protected byte[] m_bytes = null;
        /// <summary>
        /// m_offset marks where the current record starts and is set by setOffset; m_cur is the
        /// next byte to read or write and advances by the size of each value.
        /// </summary>
        protected int m_offset = 0;
        protected int m_cur = 0;

        public BaseParser(byte[] _data)
        {
            m_bytes = _data;
            // Zero means not yet detected; because the mode is static, detection runs once and
            // every later instance sees the stored value.
            if (s_byteOrder == 0)
                checkByteOrder();
        }

        /// <summary>
        /// Overlays a uint with its four bytes so that c1 is the byte at the lowest address.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]  
        protected struct ByteOrderConvert
        {  
            [System.Runtime.InteropServices.FieldOffset(0)]
            public uint  u;
            [System.Runtime.InteropServices.FieldOffset(0)]    
            public byte  c1;     
            [System.Runtime.InteropServices.FieldOffset(1)]    
            public byte  c2;     
            [System.Runtime.InteropServices.FieldOffset(2)]    
            public byte  c3;     
            [System.Runtime.InteropServices.FieldOffset(3)]    
            public byte  c4;   
        }

        public static void checkByteOrder()
        {
            ByteOrderConvert orderChecker = new ByteOrderConvert();
            orderChecker.u = 0xAABBCCDD;
            // With 0xAABBCCDD stored, c1 is 0xDD when the host puts the least significant byte
            // first, giving mode 1; any other layout gives mode 2.
            s_byteOrder = (orderChecker.c1 == 0xDD) ? 1 : 2;
            // On a mode-1 host this logs #dd#cc#bb#aa.
            UnityEngine.Debug.Log(string.Format("#{0:x}#{1:x}#{2:x}#{3:x}", orderChecker.c1, orderChecker.c2, orderChecker.c3, orderChecker.c4));
        }

        public void loadByte(byte[] _byte)
        {
            m_bytes = _byte;
            // Rewinds both the record start and the cursor to the beginning of the new buffer.
            setOffset(0);
        }

        public void setOffset(int _offset)
        {
            this.m_offset = _offset;
            this.m_cur = _offset;
        }
    }

    public class PacketParser : BaseParser
    {
        public PacketParser(byte[] _data):base(_data)
        {
        }

        public byte getByte()
        {
            // Reading past the end of the buffer throws IndexOutOfRangeException, as with the
            // other readers.
            return m_bytes[m_cur++];
        }

        public short getShort()
        {
            short ret = 0;
            ushort sizes = sizeof(short);
            // In mode 1 the first byte becomes the most significant: bytes 01 02 read as 0x0102 =
            // 258; in mode 2 the order is reversed and the same bytes give 0x0201 = 513.
            if (s_byteOrder == 1)
            {
                for (int i = m_cur; i < sizes + m_cur; ++i)
                {
                    ret <<= 8;
                    ret |= (short)(m_bytes[i] & 0xff);
                }
            }
            else
            {
                for (int i = m_cur + sizes - 1; i >= m_cur; --i)
                {
                    ret <<= 8;
                    ret |= (short)(m_bytes[i] & 0xff);
                }
            }
            m_cur += sizes;
            return ret;
        }

        public int getInt()
        {            
            ushort sizes = sizeof(int);
            int ret = 0;
            // Same scheme as getShort over four bytes: bytes 00 00 01 00 give 256 in mode 1 and
            // 65536 in mode 2.
            if (s_byteOrder == 1)
            {
                for (int i = m_cur; i < sizes + m_cur; ++i)
                {
                    ret <<= 8;
                    ret |= m_bytes[i] & 0xff;
                }
            }
            else
            {
                for (int i = m_cur + sizes - 1; i >= m_cur; --i)
                {
                    ret <<= 8;
                    ret |= m_bytes[i] & 0xff;
                }
            }
            m_cur += sizes;
            return ret;
        }

        public string getString()
        {
            // The prefix counts UTF-8 bytes, not characters, matching what setString writes.
            short length = getShort();
            string data = System.Text.Encoding.UTF8.GetString(m_bytes, m_cur, length);
            m_cur += (ushort)length;
            return data;
        }

        public float getFloat()
        {
            // BitConverter uses the host's native byte order, so floats do not follow s_byteOrder.
            float ret = System.BitConverter.ToSingle(m_bytes, m_cur);
            m_cur += sizeof(float);
            return ret;
        }
    }


    public class PacketPacker : BaseParser
    {
        public PacketPacker(byte[] _data)
            : base(_data)
        {
        }

        public int getOffset()
        {
            // Bytes written since the last setOffset, i.e. the length of the record built so far.
            return m_cur - m_offset;
        }

        public void setByte(byte _byte)
        {            
            m_bytes[m_cur++] = _byte;
        }

        public void setShort(short _val)
        {
            ushort sizes = sizeof(short);
            // Mirrors getShort: in mode 1 the low byte goes to the higher index, so 258 is written
            // as 01 02 and read back as 258.
            if (s_byteOrder == 1)
            {
                for (int i = m_cur + sizes - 1; i >= m_cur; --i)
                {
                    m_bytes[i] = (byte)(_val & 0xff);
                    _val >>= 8;
                }
            }
            else
            {
                for (int i = m_cur; i < m_cur + sizes; ++i)
                {
                    m_bytes[i] = (byte)(_val & 0xff);
                    _val >>= 8;
                }                
            }
            m_cur += sizes;
        }

        public void setInt(int _val)
        {
            ushort sizes = sizeof(int);
            if (s_byteOrder == 1)
            {
                for (int i = m_cur + sizes - 1; i >= m_cur; --i)
                {
                    m_bytes[i] = (byte)(_val & 0xff);
                    _val >>= 8;
                }
            }
            else
            {
                for (int i = m_cur; i < m_cur + sizes; ++i)
                {
                    m_bytes[i] = (byte)(_val & 0xff);
                    _val >>= 8;
                }
            }
            m_cur += sizes;
        }

        public void setString(string _content)
        {
            int length = _content.Length;
            // Encodes directly into the buffer two bytes past the cursor, leaving room for the
            // prefix whose value is only known after encoding; "é" encodes to 2 bytes, so the
            // record is a prefix holding 2 plus those 2 bytes, 4 in all.
            length = System.Text.Encoding.UTF8.GetBytes(_content, 0, length, m_bytes, m_cur + 2);
            this.setShort((short)length);
            // setShort has already moved past the prefix, so this skips only the encoded bytes.
            m_cur += length;
        }

        public void setFloat(float _val)
        {
            // Writes the host's native byte order, matching getFloat.
            byte[] data = System.BitConverter.GetBytes(_val);
            m_bytes[m_cur++] = data[0];
            m_bytes[m_cur++] = data[1];
            m_bytes[m_cur++] = data[2];
            m_bytes[m_cur++] = data[3];
        }
    }
}
