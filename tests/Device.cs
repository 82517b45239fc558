using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AndroidStandIn;
using GameEngine;
using Xamarin.Forms;
using Xunit;
using ZenvoNix;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// A new install in a temporary HOME: the engine set as SplashScreen sets it, or the app
	/// started on the Android stand-in.
	/// </summary>
	public abstract class Device : IDisposable
	{
		protected readonly StringWriter Output = new StringWriter();
		readonly TextWriter console = Console.Out;
		protected readonly string Home = Directory.CreateTempSubdirectory().FullName;

		protected Device()
		{
			Environment.SetEnvironmentVariable("HOME", Home);
			Console.SetOut(TextWriter.Synchronized(Output));
			Forget();
		}

		public void Dispose()
		{
			Console.SetOut(console);
		}

		// A process that ends and starts again: the app's singletons and statics are gone.
		protected static void Forget()
		{
			const BindingFlags all = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
			typeof(GameController).GetField("instance", all).SetValue(null, null);
			typeof(DBController).GetField("instance", all).SetValue(null, null);
			typeof(GamePage).GetField("nextAd", all).SetValue(null, null);
			typeof(GamePage).GetField("oldScore", all).SetValue(null, -1);
			NotificationPage.NotificationShown = false;
			PuzzlePage.isPuzzleDisplayed = false;
		}

		protected static GameController Engine()
		{
			GameController.SetPlatform(new GamePlatformAndroid.GamePlatformAndroid(null));
			GameController.SetVariant(new RenriVel.KingPCL());
			DBController.Instance.CheckDBStatus();
			return GameController.Instance;
		}

		protected static GameController Game { get { return GameController.Instance; } }

		/// <summary>
		/// Starts the app and waits for its first screen; closes the ad unless asked to keep it.
		/// </summary>
		protected void Start(bool keepAd = false)
		{
			Forget();
			Host.Start(typeof(ZenvoNix.Android.SplashScreen).Assembly);
			Host.WaitIdle(1000, 30000);
			if (!keepAd && Host.Screen is AdPage)
				Tap("frame");
		}

		protected static void Tap(string name, int index = -1)
		{
			Assert.True(Host.Tap(name, index), "tap " + name + " " + index);
			Host.WaitIdle();
		}

		protected static string Screen { get { return Host.ScreenText(); } }

		protected static T View<T>(string name) where T : Element
		{
			return Host.Screen.FindByName<T>(name);
		}

		// The cell of the grid that holds the current word's picture.
		protected static int AnswerCell()
		{
			var grid = Game.GetGrid();
			var img = Game.GetCurrentPlayImg();
			return Enumerable.Range(0, 12).First(c => grid[c / 3][c % 3] == img);
		}

		protected static int WrongCell()
		{
			var grid = Game.GetGrid();
			return Enumerable.Range(0, 12).First(c => grid[c / 3][c % 3] != Game.GetCurrentPlayImg() && grid[c / 3][c % 3] != "");
		}

		protected static int Cells(string screen)
		{
			return screen.Split('\n').Count(l => l.StartsWith("gameGrid ") && l.Trim().EndsWith("picture"));
		}

		// The sentence of db2.csv whose words the puzzle's pieces are.
		protected static List<string> SentenceOf(IEnumerable<string> pieces)
		{
			var sentences = GameController.setup.ReadPackageFile("db2.csv").Split('\n').Select(l => l.Split(';').Last().Trim().Split(' ').ToList());
			return sentences.First(s => s.OrderBy(w => w).SequenceEqual(pieces.OrderBy(w => w)));
		}

		protected static void Answer()
		{
			Tap("gameGrid", AnswerCell());
		}

		// The last word of the Haus family still to learn is the question.
		protected static void LastWordOfHaus()
		{
			Engine();
			var family = DBController.GetCollection<WelnozoFamily>().First(f => f.Name == "Haus");
			var words = DBController.GetCollectionWithFilters<WelnozoTranslate>("where FamilyId = " + family.Id);
			foreach (var w in words.Skip(1))
			{
				w.CountOK = 1;
				DBController.Update(w);
			}
			DBController.SetParameter(ParameterEnum.LastWord, words[0].Id);
			DBController.SetParameter(ParameterEnum.MaxScore, 5);
		}

		protected void AtBadge()
		{
			LastWordOfHaus();
			Start();
			Answer();
		}
	}
}
