// Replacement of the missing CoreJava platform library: big-endian DataInputStream and DataOutputStream.
namespace CoreJava
{
	class DataInputStream
	{
		readonly System.IO.Stream m_s;

		public DataInputStream(System.IO.Stream s)
		{
			m_s = s;
		}

		long readN(int n)
		{
			long v = 0;
			for (var i = 0; i < n; i++)
			{
				var b = m_s.ReadByte();
				if (b < 0)
				{
					throw new System.IO.EndOfStreamException();
				}
				v = v << 8 | (uint)b;
			}
			return v;
		}

		public int readInt()
		{
			return (int)readN(4);
		}

		public short readShort()
		{
			return (short)readN(2);
		}

		public long readLong()
		{
			return readN(8);
		}

		public void readFully(sbyte[] b)
		{
			for (var i = 0; i < b.Length; i++)
			{
				b[i] = (sbyte)readN(1);
			}
		}

		public void close()
		{
			m_s.Dispose();
		}
	}

	class DataOutputStream
	{
		readonly System.IO.Stream m_s;

		public DataOutputStream(System.IO.Stream s)
		{
			m_s = s;
		}

		void writeN(long v, int n)
		{
			for (var i = n - 1; i >= 0; i--)
			{
				m_s.WriteByte((byte)(v >> i * 8));
			}
		}

		public void writeInt(int v)
		{
			writeN(v, 4);
		}

		public void writeShort(short v)
		{
			writeN(v, 2);
		}

		public void writeLong(long v)
		{
			writeN(v, 8);
		}

		public void write(sbyte[] b, int off, int len)
		{
			for (var i = off; i < off + len; i++)
			{
				m_s.WriteByte((byte)b[i]);
			}
		}

		public void close()
		{
			m_s.Dispose();
		}
	}
}
