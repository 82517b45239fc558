/*
 * Drives the app on the Host through the Device base class and checks what reaches the platform
 * side: the feed dialog's printed parameters after a badge is shared, the ad's click report and
 * how it closes, the separator's strokes and the typeface behind a custom label.
 */
using System.Linq;
using System.Threading;
using AndroidStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenvoNix;

namespace Tests
{
	public class AndroidTests : Device
	{
		[Fact]
		public void TheShareButtonPostsTheNoticeToTheFeedAndClosesTheSharePage()
		{
			// AtBadge makes the first Haus word the last one left to learn and answers it, so the
			// badge notice is on screen before the share button is tapped.
			AtBadge();
			Tap("buttonFacebook");
			Thread.Sleep(600);
			Host.WaitIdle();
			// Carriage returns are stripped so that the caption's line breaks match whatever
			// newline the console wrote; the dialog prints each parameter as key=value, joined by
			// commas.
			Assert.Contains("[facebook feed: caption=Tadaa!\n \n You get a new badge, message=You get a new badge Haus, picture=http://images.example/WelnozoFB/F_Haus.png]", Output.ToString().Replace("\r", ""));
			// After the share, the notice page is gone and the game page is the screen again.
			Assert.IsType<GamePage>(Host.Screen);
		}

		[Fact]
		public void TheAdShowsAtStartAndATapOnItReportsTheClickAndClosesIt()
		{
			// keepAd stops Start from tapping the ad's frame, so the ad page is still the screen
			// here.
			Start(keepAd: true);
			Assert.IsType<AdPage>(Host.Screen);
			Assert.Contains("adImage: picture", Screen);
			Tap("adImage");
			Assert.Contains("[ad clicked: ad.png]", Output.ToString());
			Assert.IsType<GamePage>(Host.Screen);
		}

		[Fact]
		public void TheSeparatorIsDrawnInTheDarkColourAndTheCoolLabelsInTheCustomFont()
		{
			Start();
			var separator = GamePage.Instance.FindByName<Grid>("structureGrid").Children.OfType<StackLayout>().First().Children.OfType<HorizSep>().Single();
			var strokes = Host.CanvasOf(separator).Strokes;
			// The first stroke has a colour of its own, and every later stroke shares a second
			// colour.
			Assert.Equal("#ffffffff", strokes[0].Paint.Color.ToString());
			Assert.True(strokes.Count > 20);
			Assert.All(strokes.Skip(1), s => Assert.Equal("#ffb20001", s.Paint.Color.ToString()));

			// The renderer's native control holds the typeface, and its Source is the font path
			// inside the package.
			var label = (LabelRenderer)Host.RendererOf(View<CoolLabel>("labelBling"));
			Assert.Equal("fonts/Marker Felt.ttf", label.Control.Typeface.Source);
		}
	}
}
