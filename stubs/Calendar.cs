// Replacement of the missing CoreJava platform library: Calendar, in UTC.
namespace CoreJava
{
	class Calendar
	{
		System.DateTime m_dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

		public static Calendar getInstance()
		{
			return new Calendar();
		}

		public void setTimeInMillis(long t)
		{
			m_dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(t);
		}

		// 1 year, 2 month 0..11
		public int get(int field)
		{
			return field == 1 ? m_dt.Year : m_dt.Month - 1;
		}
	}
}
