// Stand-in for the Unity engine (UnityEngine): Random over a seeded System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(0);
		static int s_Seed;

		public static int seed { get { return s_Seed; } set { InitState(value); } }
		public static void InitState(int seed) { s_Seed = seed; rng = new System.Random(seed); }
		public static float value { get { return (float)rng.NextDouble(); } }
		// int: max exclusive (and min when min >= max); float: both inclusive.
		public static int Range(int min, int max) { return min >= max ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
		public static Vector3 insideUnitSphere
		{
			get { while (true) { Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
		}
	}
}
