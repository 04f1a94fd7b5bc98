/*
 * Lists gender values; UNKNOWN is zero and therefore the default value.
 */
namespace FuseMisc
{
	public enum Gender
	{
		UNKNOWN,
		MALE,
		FEMALE,
		UNDECIDED,
		WITHHELD
	}
}
