// Stand-in for Facebook's SDK (a sign-in service): the session types and the dialog that
// FacebookPageRenderer and MainActivity call. The sign-in opens a session at once; the dialog
// prints its action and parameters and sends nothing anywhere.
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidStandIn;

namespace Xamarin.Facebook
{
	public enum SessionState
	{
		Created,
		Opened,
		Closed
	}

	public class Session : Java.Lang.Object
	{
		public interface IStatusCallback
		{
			void Call(Session session, SessionState state, Java.Lang.Exception exception);
		}

		public static Session ActiveSession { get; private set; }

		public SessionState State { get; private set; }

		public bool IsOpened { get { return State == SessionState.Opened; } }

		public static Session OpenActiveSession(Activity activity, bool allowLoginUI, IStatusCallback callback)
		{
			ActiveSession = new Session { State = SessionState.Opened };
			if (callback != null)
				callback.Call(ActiveSession, ActiveSession.State, null);
			return ActiveSession;
		}

		public bool OnActivityResult(Activity currentActivity, int requestCode, int resultCode, Intent data)
		{
			return false;
		}
	}

	public class Response : Java.Lang.Object
	{
	}

	public class Request : Java.Lang.Object
	{
		public interface ICallback
		{
			void OnCompleted(Response response);
		}
	}
}

namespace Xamarin.Facebook.XAndroid
{
	public class Facebook
	{
		public interface IDialogListener
		{
		}

		public string AppId { get; private set; }

		public Facebook(string appId)
		{
			AppId = appId;
		}

		public void Dialog(Context context, string action, Bundle parameters, IDialogListener listener)
		{
			Host.Print("[facebook " + action + ": " + string.Join(", ", parameters.KeySet().Select(k => k + "=" + parameters.GetString(k))) + "]");
		}
	}
}
