/*
 * Hosts the Forms application. OnCreate registers the NControl renderer, initialises Forms without
 * a title bar, loads App and locks phones to sensor-driven portrait. OnActivityResult passes
 * activity results to the active Facebook session, so a login started by FacebookPageRenderer can
 * finish.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Renderscripts;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using RenriVel;
using GameEngine;
using ShareAndCommunicate;

using Xamarin.Facebook;
using Xamarin.Facebook.XAndroid;

namespace ZenvoNix.Android
{
	/// <summary>
	/// Orientation and screen-size changes are handled in place instead of recreating the activity.
	/// </summary>
	[Activity (Label = "ZenvoNix.Android.Android", ConfigurationChanges=global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			NControl.Droid.NControlViewRenderer.Init ();

			Forms.Init (this, bundle);
			Forms.SetTitleBarVisibility (AndroidTitleBarVisibility.Never);

			LoadApplication (new App ());

			// Tablets and other idioms keep free rotation.
			if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) 
				RequestedOrientation = global::Android.Content.PM.ScreenOrientation.SensorPortrait;
		}

		//Handle the return value of former Start activity call for Result
		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			Session.ActiveSession.OnActivityResult (this, requestCode, (int)resultCode, data);
		}
	}
}
