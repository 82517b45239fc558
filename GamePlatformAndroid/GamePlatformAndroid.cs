using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using GameEngine;
using ShareAndCommunicate;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;

namespace GamePlatformAndroid
{
	/// <summary>
	/// The engine's device services on Android.
	/// </summary>
	public class GamePlatformAndroid : IGamePlatform
	{
		Context context;

		public GamePlatformAndroid (Context inContext)
		{
			context = inContext;
		}

		// The app's personal folder: the user's home on this device.
		public string GetMyFolder ()
		{
			return Environment.GetFolderPath (Environment.SpecialFolder.UserProfile);
		}

		public void DeleteFile (string filename)
		{
			File.Delete (filename);
		}

		public ISQLitePlatform GetSQLitePlatform ()
		{
			return new SQLitePlatformAndroid ();
		}

		public void WriteFileFromStream (Stream inStream, string filename)
		{
			using (var file = File.Create (filename)) {
				inStream.CopyTo (file);
			}
		}

		public void ConsoleWrite (string inText)
		{
			Console.WriteLine (inText);
		}

		// Not reached on Android: this variant is not vocal (KingPCL leaves IsVocal false).
		public Task PlaySnd (Stream inStream, bool inForceAudio)
		{
			throw new NotSupportedException ();
		}

		public Task<string> GetAdFileToDisplay (bool isVocal, string appName)
		{
			return AdService.GetAdFile (appName);
		}

		public void AdClicked ()
		{
			AdService.Click ();
		}

		// Not reached on Android: NotificationPage shares through FacebookSharePage there.
		public void ShareOnFacebook (string inCaption, string inText, string inImg, string AppName, string AppKey)
		{
			throw new NotSupportedException ();
		}
	}
}
