using Xamarin.Forms;
using GameEngine;

namespace ZenvoNix
{
	public partial class AdPage : ContentPage
	{
		public AdPage(string adPath)
		{
			InitializeComponent();

			adImage.Source = ImageSource.FromFile(adPath);

			// A tap on the ad reports the click; a tap on it or beside it closes the page.
			var tgr = new TapGestureRecognizer();
			tgr.Tapped += (sender, e) =>
			{
				GameController.platform.AdClicked();
				Navigation.PopModalAsync();
			};
			adImage.GestureRecognizers.Add(tgr);

			var tgr2 = new TapGestureRecognizer();
			tgr2.Tapped += (sender, e) =>
			{
				Navigation.PopModalAsync();
			};
			frame.GestureRecognizers.Add(tgr2);
		}
	}
}
