/*
 * Modal score page: a 5-by-2 grid of ten level images, earned ones below GetLevel and empty slots
 * after, then one FamilyView per progress entry; tapping the header closes it.
 */
using Xamarin.Forms;
using GameEngine;

namespace ZenvoNix
{
	public partial class ScorePage : ContentPage
	{		
		public ScorePage()
		{
			InitializeComponent ();

			var tgr = new TapGestureRecognizer();
			tgr.Tapped += (sender, e) => 
			{
				Navigation.PopModalAsync(); 
			};

			int levelProgress = GameController.Instance.GetLevel();
			for (int i = 0; i < 10; i++)
			{
				string fileName;

				var img = new Image();
				if (i < levelProgress)
				{
					// E.g. GetLevel 3 shows Level_1 to Level_3 and seven empty slots; i%5 and i/5
					// place 0-4 in row 0 and 5-9 in row 1.
					fileName = "Level_" + (i+1).ToString() + ".png";	
				}
				else
				{
					fileName = "L_empty.png";
				}
				img.Source = ImageSource.FromStream(() => { return GameController.setup.GetImageStream(fileName); });
				levelGrid.Children.Add(img, i % 5, i / 5);
			}

			foreach (var f in GameController.Instance.GetProgress())
			{
				scroll.Children.Add(new FamilyView(f));
			}

			hdr.HeightRequest = TrackedStackLayout.OptimalHeight;
			hdr.MinimumHeightRequest = TrackedStackLayout.OptimalHeight;
			hdr.GestureRecognizers.Add(tgr);

			lblLevelHeader.Text = GameController.setup.TrLevel;
			lblFamilyHeader.Text = GameController.setup.TrFamily;
		}

	}
}
