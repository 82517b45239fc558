using System;

using Android.App;
using Android.OS;

using ShareAndCommunicate;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

using Xamarin.Facebook;
using Xamarin.Facebook.XAndroid;

[assembly: ExportRenderer(typeof(ZenvoNix.FacebookSharePage), typeof(ZenvoNix.Android.FacebookPageRenderer))]
namespace ZenvoNix.Android
{
	public class FacebookPageRenderer : PageRenderer
	{
		public FacebookPageRenderer ()
		{
		}

		//Post on Facebook page (see https://developers.facebook.com/docs/android/share/)
		public void Post (Session session) {
			Activity activity = Context as Activity;

			//Set the parameters
			Bundle parameters = new Bundle ();
			// The caption is the page's FBCaption and the message its FBText.
			parameters.PutString ("caption", ((FacebookSharePage)Element).FBCaption);
			parameters.PutString ("message", ((FacebookSharePage)Element).FBText);
			// A picture is sent only when the page has an image. Each "ë" or "é" in its name
			// becomes "e" in the URL.
			if (((FacebookSharePage)Element).FBImg != null)
				parameters.PutString ("picture", "http://images.example/WelnozoFB/"+((FacebookSharePage)Element).FBImg.Replace ("ë", "e").Replace("é","e")); //The image for our post

			//Use the facebook dialog
			Xamarin.Facebook.XAndroid.Facebook facebookClient = new Xamarin.Facebook.XAndroid.Facebook ("YOUR_FACEBOOK_APP_ID");
			// The null listener means the dialog's outcome is not reported back.
			facebookClient.Dialog(activity, "feed", parameters, null);
		}

		//Check if we logged in, then Post
		protected override void OnAttachedToWindow ()
		{
			Activity activity = Context as Activity;

			base.OnAttachedToWindow();

			var session = Session.ActiveSession;

			// With no open session, login starts, and Post runs later from MyStatusCallback once
			// the session opens.
			if (session == null || !session.IsOpened) {
				Session.OpenActiveSession (activity, true, new MyStatusCallback (activity, this));  //Callback upon logging in
			}
			else {
				Post (session);
			}

			// This runs straight away, whether the post was shown or login is still pending, and
			// pops the modal page.
			CleanUp ();
		}

		//Clean-up when post is done
		private void CleanUp () {
			//kill this page
			MasterPage.Instance.Navigation.PopModalAsync ();
		}
	}

	class MyStatusCallback : Java.Lang.Object, Session.IStatusCallback
	{
		Activity activity;
		FacebookPageRenderer renderer;

		public MyStatusCallback (Activity inActivity, FacebookPageRenderer inRenderer) {
			activity = inActivity;
			renderer = inRenderer;
		}

		public void Call (Session session, SessionState state, Java.Lang.Exception exception)
		{
			// Other states, including failures with an exception, are ignored.
			if (session.IsOpened) {
				renderer.Post (session);
			}
		}
	}

	/// <summary>
	/// Wraps a .NET delegate so it can be passed where Facebook expects a Java callback.
	/// </summary>
	class RequestCallback : Java.Lang.Object, Request.ICallback
	{
		Action<Xamarin.Facebook.Response> action;

		public RequestCallback (Action<Xamarin.Facebook.Response> action)
		{
			this.action = action;
		}
		public void OnCompleted (Xamarin.Facebook.Response response)
		{
			action.Invoke (response);
		}
	}
}
