/*
 * Master-detail page that publishes its most recently constructed instance through a static field.
 */
using Xamarin.Forms;

namespace ZenvoNix
{
	public partial class MasterPage : CustomMasterDetailPage
	{
		public static MasterPage Instance;

		public MasterPage()
		{
			InitializeComponent();
			Instance = this;
			// Shows master and detail side by side in portrait orientation.
			MasterBehavior = MasterBehavior.SplitOnPortrait;
		}
	}
}
