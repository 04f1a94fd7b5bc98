/// <summary>
/// The device the game runs on, ranked by release so that later means faster.
/// </summary>
public class Hardware
{
	public enum BuildTargets
	{
		None,
		Android
	}

	public enum iDevice
	{
		iPhone4,
		iPad2,
		iPhone4S,
		iPad3,
		iPhone5,
		iPodTouch5,
		iPad4,
		iPadMini1,
		iPhone5C,
		iPhone5S,
		iPad5
	}

	// Only an Android build exists. DeviceSettings starts from None, so the first Initialise runs.
	public static BuildTargets BuildTarget
	{
		get { return BuildTargets.Android; }
	}

	// Android has no iOS generation to read, so the given device stands.
	public iDevice iosDevice { get; private set; }

	// Rough rank from 20 (very low) for the oldest device to 100 (very high) for the newest.
	public int Score
	{
		get { return 20 + 80 * (int)iosDevice / (int)iDevice.iPad5; }
	}

	public Hardware(iDevice device)
	{
		iosDevice = device;
	}

	public bool IsLessThan(iDevice device)
	{
		return iosDevice < device;
	}

	public bool IsAtLeast(iDevice device)
	{
		return iosDevice >= device;
	}
}
