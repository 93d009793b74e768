/*
 * Nickname validation failure kinds, from IS_EMPTY as 0 to DUPLICATE as 4.
 */
namespace Gen
{
	public enum FNicknameValidationError {
		IS_EMPTY,
		TOO_SHORT,
		TOO_LONG,
		INVALID_CHAR,
		DUPLICATE,
	}
}
