/*
 * Modal credits page: it fills a label from the packaged credits.txt, sizes the header to
 * TrackedStackLayout.OptimalHeight, and closes when that header is tapped.
 */
using Xamarin.Forms;
using GameEngine;

namespace ZenvoNix
{
	public partial class CreditPage : ContentPage
	{
		public CreditPage()
		{
			InitializeComponent ();

			labelCredit.Text = GameController.setup.ReadPackageFile("credits.txt");

			var tgr = new TapGestureRecognizer();
			tgr.Tapped += (sender, e) => 
			{
				Navigation.PopModalAsync(); 
			};
			hdr.HeightRequest = TrackedStackLayout.OptimalHeight;
			hdr.MinimumHeightRequest = TrackedStackLayout.OptimalHeight;
			hdr.GestureRecognizers.Add(tgr);
		}
	}
}
