/// <summary>
/// Byte string in Shift_JIS, like the phone's strings: one byte is half a character cell.
/// </summary>
class J_String
{
	/// <summary>
	/// Code page 932 turns .NET strings into the stored bytes in the string constructor, and turns
	/// them back in ToString.
	/// </summary>
	static readonly System.Text.Encoding m_enc = System.Text.Encoding.GetEncoding(932);
	sbyte[] m_sba;
	public J_String()
	{
		m_sba = new sbyte[0];
	}
	public unsafe J_String(sbyte* s)
	{
		op_Assign(s);
	}
	// up to the first 0
	public J_String(sbyte[] a)
	{
		// The length stops at the first zero byte or at the array's end, so an array with no 0 is
		// copied whole.
		var n = 0;
		while (n < a.Length && a[n] != 0)
		{
			n++;
		}
		m_sba = new sbyte[n];
		System.Array.Copy(a, m_sba, n);
	}
	public J_String(sbyte[] a, int off, int len)
	{
		m_sba = new sbyte[len];
		System.Array.Copy(a, off, m_sba, 0, len);
	}
	public J_String(J_String s)
	{
		m_sba = s.getBytes();
	}
	public J_String(string s)
	{
		var b = m_enc.GetBytes(s);
		m_sba = new sbyte[b.Length];
		System.Buffer.BlockCopy(b, 0, m_sba, 0, b.Length);
	}
	public sbyte[] getBytes()
	{
		// Returns a clone, so neither callers nor the copy constructor can change this string's
		// bytes.
		return (sbyte[])m_sba.Clone();
	}
	public unsafe void op_Assign(sbyte* s)
	{
		// s must point at a zero-terminated run; the terminator itself is not copied.
		var n = 0;
		while (s[n] != 0)
		{
			n++;
		}
		m_sba = new sbyte[n];
		for (var i = 0; i < n; i++)
		{
			m_sba[i] = s[i];
		}
	}
	public override string ToString()
	{
		var b = new byte[m_sba.Length];
		System.Buffer.BlockCopy(m_sba, 0, b, 0, b.Length);
		return m_enc.GetString(b);
	}
}
