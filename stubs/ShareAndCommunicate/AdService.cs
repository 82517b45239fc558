// Stand-in for the ad service: it has one ad, a blank placeholder picture that it hands over as a
// file, and it prints a click.
using System;
using System.IO;
using System.Threading.Tasks;

namespace ShareAndCommunicate
{
	public static class AdService
	{
		const string Ad = "ad.png";

		/// <summary>
		/// The path of the picture of the ad to show in the app, or null when there is none.
		/// </summary>
		public static Task<string> GetAdFile(string appName)
		{
			string path = Path.Combine(AppContext.BaseDirectory, Ad);
			return Task.FromResult(File.Exists(path) ? path : null);
		}

		public static void Click()
		{
			Console.WriteLine("[ad clicked: " + Ad + "]");
		}
	}
}
