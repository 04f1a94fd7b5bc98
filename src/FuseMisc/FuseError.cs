/*
 * Lists error outcomes; NONE is zero, so a default value means no error.
 */
namespace FuseMisc
{
	public enum FuseError
	{
		NONE,
		NOT_CONNECTED,
		REQUEST_FAILED,
		SERVER_ERROR,
		BAD_DATA,
		SESSION_FAILURE,
		INVALID_REQUEST,
		UNDEFINED,
	}
}
