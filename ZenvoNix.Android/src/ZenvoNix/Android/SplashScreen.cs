/*
 * Shows a splash layout, then in a delayed continuation sets the game platform and variant, checks
 * the database and starts MainActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using GameEngine;
using Xamarin.Forms;
using RenriVel;
using GamePlatformAndroid;

namespace ZenvoNix.Android
{
	/// <summary>
	/// NoHistory drops the splash from the back stack, so pressing Back in MainActivity does not
	/// return here.
	/// </summary>
	[Activity (Label = "WelnozoKing", MainLauncher = true, NoHistory = true, Theme = "@style/Theme.Splash", ConfigurationChanges=global::Android.Content.PM.ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class SplashScreen : Activity
	{
		public SplashScreen ()
		{
		}

		protected override void OnCreate (global::Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.Splash);

			Task.Delay (500).ContinueWith (t => Process ());
		}

		void Process() 
		{
			// The 2 s timer starts before setup, so setup time counts toward it: if setup takes
			// 0.5 s, only 1.5 s more is waited.
			Task waitTimeout = Task.Delay (2000);
			GameController.SetPlatform (new GamePlatformAndroid.GamePlatformAndroid (this));
			GameController.SetVariant (new KingPCL ());
			DBController.Instance.CheckDBStatus ();

			Intent mainActivity = new Intent (this, typeof(MainActivity));

			waitTimeout.Wait ();
			StartActivity (mainActivity);
		}
	}
}
