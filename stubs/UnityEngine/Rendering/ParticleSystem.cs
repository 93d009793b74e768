// Stand-in for UnityEngine.ParticleSystem: play state, start colour and emission are kept; no particles exist.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public MinMaxGradient startColor = new MinMaxGradient(Color.white);
		public bool emissionEnabled = true;

		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play only sets isPlaying; unlike Unity, no particles are emitted and the flag never goes
		/// back to false.
		/// </summary>
		public void Play() { isPlaying = true; }

		public MainModule main { get { return new MainModule { ps = this }; } }
		public EmissionModule emission { get { return new EmissionModule { ps = this }; } }

		public struct MainModule
		{
			internal ParticleSystem ps;
			public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }
		}

		public struct EmissionModule
		{
			internal ParticleSystem ps;
			public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
		}

		public struct MinMaxGradient
		{
			public Color colorMin, colorMax;
			public MinMaxGradient(Color color) { colorMin = colorMax = color; }
			public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
			public Color color { get { return colorMax; } set { colorMin = colorMax = value; } }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}
	}
}
