// Stand-in for the Facebook SDK's FacebookDelegate.
namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}
