// Stand-in for Poly2Tri's MathUtil: only Clamp.
namespace Poly2Tri
{
	public static class MathUtil
	{
		public static double Clamp(double a, double low, double high) { return a < low ? low : a > high ? high : a; }
	}
}
