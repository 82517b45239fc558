/*
 * Modal help page showing help2.png when isPuzzle is true and help1.png otherwise; tapping the
 * image closes it.
 */
using Xamarin.Forms;
using GameEngine;

namespace ZenvoNix
{
	public partial class HelpPage : ContentPage
	{
		public HelpPage(bool isPuzzle)
		{
			InitializeComponent();

			if (!isPuzzle)
			{
				img.Source = ImageSource.FromStream(() => { return GameController.setup.GetImageStream("help1.png"); });
			} 
			else
			{
				img.Source = ImageSource.FromStream(() => { return GameController.setup.GetImageStream("help2.png"); });
			}

			var tgr = new TapGestureRecognizer();
			tgr.Tapped += (sender, e) => 
			{
				Navigation.PopModalAsync(); 
			};
			// Only the image carries the close recognizer.
			img.GestureRecognizers.Add(tgr);
		}
	}
}
