// Stand-in for the Facebook SDK's HideUnityDelegate.
namespace Facebook
{
	public delegate void HideUnityDelegate(bool isUnityShown);
}
