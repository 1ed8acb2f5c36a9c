// Replacement of the missing CoreJava platform library: integer Math.
namespace CoreJava
{
	static class Math
	{
		// floor of the square root
		public static int sqrt(int n)
		{
			return n <= 0 ? 0 : (int)System.Math.Floor(System.Math.Sqrt(n));
		}

		// angle of System.Math.Atan2(a, b) in 4096 units per turn, 0..4095
		public static int atan2(int a, int b)
		{
			var r = (int)System.Math.Floor(System.Math.Atan2(a, b) * 4096 / (2 * System.Math.PI));
			return (r % 4096 + 4096) % 4096;
		}
	}
}
