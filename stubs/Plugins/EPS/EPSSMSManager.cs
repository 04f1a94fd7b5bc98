// Stand-in for the EPS SMS plugin: the device cannot send SMS.
public class EPSSMSManager
{
	public static bool IsSMSAvailable()
	{
		return false;
	}

	public static void ShowComposer(string body)
	{
	}
}
