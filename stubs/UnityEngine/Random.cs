// Stand-in for Unity's Random, written for this project (not Unity's code).
// Seeded: Engine.Reset sets a fixed seed so runs repeat; the host may set Random.seed.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(Engine.RandomSeed);
		static int seedValue = Engine.RandomSeed;

		public static int seed { get => seedValue; set { seedValue = value; rng = new System.Random(value); } }

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;

		/// <summary>An int in [min, max): max is excluded; min when max &lt;= min.</summary>
		public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
