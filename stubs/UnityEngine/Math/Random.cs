// Stand-in for Unity's Random math type.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random Rng = new System.Random();

		/// <summary>Max excluded; returns min when max &lt;= min.</summary>
		public static int Range(int min, int max) { return max <= min ? min : Rng.Next(min, max); }
		/// <summary>Both bounds included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static float value { get { return (float)(Rng.Next(0x1000001) / (double)0x1000000); } }
	}
}
