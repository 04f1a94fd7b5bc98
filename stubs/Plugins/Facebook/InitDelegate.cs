// Stand-in for the Facebook SDK's InitDelegate.
namespace Facebook
{
	public delegate void InitDelegate();
}
