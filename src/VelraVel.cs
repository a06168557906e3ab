namespace VelraVel
{
	public static class IntExtensions
	{
		/// <summary>
		/// Wraps the value into min..max: one past max gives min, one below min gives max.
		/// </summary>
		public static int GetCount(this int value, int min, int max)
		{
			if (value > max)
				return min;

			if (value < min)
				return max;

			return value;
		}
	}
}
