using Xamarin.Forms;

namespace ZenvoNix
{
	/// <summary>
	/// The base of MasterPage: the menu as Master beside the game as Detail.
	/// </summary>
	public class CustomMasterDetailPage : MasterDetailPage
	{
	}
}
