// Stand-in for the engine's Random (UnityEngine): seedable pseudo-random numbers, the same sequence on every run.
namespace UnityEngine
{
	public static class Random
	{
		private static int _seed;
		private static System.Random _random = new System.Random(0);

		public static int seed
		{
			get { return _seed; }
			set
			{
				_seed = value;
				_random = new System.Random(value);
			}
		}

		public static float value
		{
			get { return (float)_random.NextDouble(); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return _random.Next(min, max);
			return min - _random.Next(0, min - max);
		}
	}
}
