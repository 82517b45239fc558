/*
 * Declares the platform-specific services as one interface: files in a platform folder, the SQLite
 * platform binding, console output, awaitable sound playback, ad file selection and clicks, and
 * Facebook sharing.
 */
using System.IO;
using System.Threading.Tasks;
using SQLite.Net.Interop;

namespace GameEngine
{
	public interface IGamePlatform
	{
		string GetMyFolder();

		void DeleteFile(string filename);

		ISQLitePlatform GetSQLitePlatform();

		void WriteFileFromStream(Stream inStream, string filename);

		void ConsoleWrite(string inText);

		Task PlaySnd(Stream inStream, bool inForceAudio);

		Task<string> GetAdFileToDisplay(bool isVocal, string appName);

		void AdClicked();

		void ShareOnFacebook(string inCaption, string inText, string inImg, string AppName, string AppKey);
	}
}
