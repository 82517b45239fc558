/*
 * Page that keeps a share's caption, text, image name, app name and app key in public fields and
 * paints its background a fixed blue.
 */
using Xamarin.Forms;

namespace ZenvoNix
{
	public class FacebookSharePage : ContentPage
	{
		public FacebookSharePage(string inCaption, string inText, string inImg, string inAppName, string inAppKey)
		{
			FBCaption = inCaption;
			FBImg = inImg;
			FBText = inText;
			FBAppName = inAppName;
			FBAppKey = inAppKey;

			BackgroundColor = Xamarin.Forms.Color.FromHex ("#3B5998");
		}

		public string FBCaption;
		public string FBImg;
		public string FBText;
		public string FBAppName;
		public string FBAppKey;
	}
}
