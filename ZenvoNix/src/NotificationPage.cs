/*
 * Modal message page with two texts, an optional image and an optional share button. Tapping the
 * top, centre or bottom area closes it; tapping share closes it, then shares. NotificationShown is
 * true from construction until the page disappears.
 */
using System;
using Xamarin.Forms;
using GameEngine;
using System.Threading.Tasks;

namespace ZenvoNix
{
	public partial class NotificationPage : ContentPage
	{
		public static bool NotificationShown = false;

		string FBCaption;
		string FBText;
		string FBImg;

		public NotificationPage(bool withShare, string inText, string inText2 = null, string inImage = null, string inTextShare = null)
		{
			NotificationShown = true;

			InitializeComponent();

			// The share's caption is inText and its body is inTextShare, not inText2.
			FBText = inTextShare;
			FBCaption = inText;
			FBImg = inImage;

			label1.Text = inText;
			label2.Text = inText2;

			if (inImage != null)
			{
				img.Source = ImageSource.FromStream(() => { return GameController.setup.GetImageStream(inImage); });
				img.IsVisible = true;
			}

			buttonFacebook.IsVisible = withShare;

			if (withShare)
			{
				buttonFacebook.Source = ImageSource.FromStream(() => { return GameController.setup.GetImageStream("share.png"); });
			}

			var tgr = new TapGestureRecognizer();
			tgr.Tapped += (sender, e) => { Navigation.PopModalAsync(); };
			topArea.GestureRecognizers.Add(tgr);
			bottomArea.GestureRecognizers.Add(tgr);
			centerArea.GestureRecognizers.Add(tgr);

			var tgr2 = new TapGestureRecognizer();
			tgr2.Tapped += async (sender, e) => 
			{
				// Awaiting the pop first lets the share start only once this page is off the modal
				// stack.
				await Navigation.PopModalAsync(); 
				FacebookShare();
			};
			buttonFacebook.GestureRecognizers.Add(tgr2);
		}

		public void FacebookShare()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if (Device.OS == TargetPlatform.Android)
				{
					// On Android a FacebookSharePage is pushed on GamePage after 500 ms, back on
					// the UI context; other platforms share through the platform service directly.
					Task.Delay(500).ContinueWith((t) =>
						{
							GamePage.Instance.Navigation.PushModalAsync(new FacebookSharePage(FBCaption, FBText, FBImg, GameController.setup.GetApplicationName(), GameController.setup.GetAppKey()));
						}, TaskScheduler.FromCurrentSynchronizationContext());					
				}
				else
				{
					GameController.platform.ShareOnFacebook(FBCaption, FBText, FBImg, GameController.setup.GetApplicationName(), GameController.setup.GetAppKey());
				}
			});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			NotificationShown = false;
		}
	}
}
