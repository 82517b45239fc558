/*
 * Builds the app's root page and handles the side menu's taps. App sets up shared statics before
 * creating MasterPage, so the master page can use them. Each MenuPage handler first closes the
 * master page's drawer. Most then push a modal page, one opens a store page chosen by platform,
 * and one calls GetBadges and sets QuickMode on the game controller.
 */
using System;

using Xamarin.Forms;

using NGraphics;

using GameEngine;

namespace ZenvoNix 
{
	public class App:Xamarin.Forms.Application 
	{

		public App()
		{
			FormsStatics.InitStatics();
			MainPage = new MasterPage();
		}

		protected override void OnSleep()
		{
		}
		protected override void OnResume()
		{
		}
	}
	public partial class MenuPage : ContentPage
	{
		public MenuPage()
		{
			InitializeComponent();
			TrackedStackLayout.SetTrackedItem(topBox);
		}
		public void helpGameClicked(object sender, EventArgs e)
		{
			MasterPage.Instance.IsPresented = false;
			Navigation.PushModalAsync(new HelpPage(false));
		}
		public void helpPuzzleClicked(object sender, EventArgs e)
		{
			MasterPage.Instance.IsPresented = false;
			// Passing true instead of false is the only difference from helpGameClicked.
			Navigation.PushModalAsync(new HelpPage(true));
		}
		public void scoreClicked(object sender, EventArgs e)
		{
			MasterPage.Instance.IsPresented = false;
			Navigation.PushModalAsync(new ScorePage());
		}
		public void creditClicked(object sender, EventArgs e)
		{
			MasterPage.Instance.IsPresented = false;
			Navigation.PushModalAsync(new CreditPage());
		}
		public void moreClicked(object sender, EventArgs e)
		{
			MasterPage.Instance.IsPresented = false;
			// Any platform other than iOS gets the web store link.
			if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.iOS)
				Device.OpenUri(new Uri("itms://itunes.apple.com/lu/developer/synotia-sarl/id000000000#", UriKind.Absolute));
			else
				Device.OpenUri(new Uri("https://play.google.com/store/apps/developer?id=SynoTia+SàRL", UriKind.Absolute));
		}
		public void cheatClicked(object sender, EventArgs e) 
		{
			GameController.Instance.GetBadges();
			GameController.Instance.QuickMode = true;
			MasterPage.Instance.IsPresented = false;
		}
	}
}
