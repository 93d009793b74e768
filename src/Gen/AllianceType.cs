/*
 * The two alliance sides, RED as 0 and BLUE as 1.
 */
namespace Gen
{
	public enum AllianceType {
		RED,
		BLUE,
	}
}
