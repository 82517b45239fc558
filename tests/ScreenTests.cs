/*
 * Drives the whole app through the Host by tapping named views and reading labels and the printed
 * screen, and checks each screen against the engine's state through Game and DBController. A tap
 * names a view and, for grids and layouts, the index of a child; Tap waits for the host to go
 * idle, so each assertion reads a settled screen. Setups that need stored parameters run Engine
 * first, write them, and then Start restarts the app over that database.
 */
using System.Linq;
using System.Threading;
using AndroidStandIn;
using GameEngine;
using Xamarin.Forms;
using Xunit;
using ZenvoNix;

namespace Tests
{
	public class ScreenTests : Device
	{
		static string Text(string label)
		{
			// The label is looked up by name on the page that is currently on screen.
			return View<Label>(label).Text;
		}

		// The hint shows for a second before the question comes back.
		static void AfterHint()
		{
			// 1100 ms outlasts the one-second hint, and WaitIdle lets the screen settle after the
			// question comes back.
			Thread.Sleep(1100);
			Host.WaitIdle();
		}

		[Fact]
		public void TheFirstStartCopiesTheDatabaseAndShowsTheQuestionOverTwelvePictures()
		{
			Start();
			Assert.Contains("Mirating to 1", Output.ToString());
			Assert.IsType<GamePage>(Host.Screen);
			Assert.Equal(Game.GetQuestion().Item2, Text("labelQuestion2"));
			// Cells counts the lines of the printed grid that end in a picture, so empty cells are
			// left out.
			Assert.Equal(12, Cells(Screen));
			Assert.Equal("Score: 0", Text("labelScore"));
		}

		[Fact]
		public void TheRightPictureScoresFiveAndBringsTheNextWord()
		{
			Start();
			var word = Text("labelQuestion2");
			Answer();
			Assert.Equal("Score: 5", Text("labelScore"));
			// A right answer loads a new word and deals a fresh grid of twelve.
			Assert.NotEqual(word, Text("labelQuestion2"));
			Assert.Equal(12, Cells(Screen));
		}

		[Fact]
		public void AWrongPictureShowsNoWithTheQuestionAndLeavesTheGrid()
		{
			Start();
			var question = Text("labelQuestion1") + " / " + Text("labelQuestion2");
			int cell = WrongCell();
			Tap("gameGrid", cell);
			Assert.Contains("label1: No!", Screen);
			// The notice repeats the question as its article and word, separated by a slash.
			Assert.Contains("label2: " + question, Screen);

			// Tapping the centre closes the notice; only then is the missed cell empty and
			// MaxScore lowered from 5 to 4.
			Tap("centerArea");
			Assert.Contains("gameGrid " + cell + ": empty", Screen);
			Assert.Equal(11, Cells(Screen));
			Assert.Equal(4, DBController.GetParameter(ParameterEnum.MaxScore));
		}

		[Fact]
		public void ATapOnTheQuestionShowsTheWordAndItsTranslationInRedForASecond()
		{
			Start();
			var word = Text("labelQuestion2");
			// Tapping the question moves the word to the first label and puts its translation in
			// red in the second.
			Tap("labelQuestion2");
			Assert.Equal(word, Text("labelQuestion1"));
			Assert.Equal(Game.GetSolution().Item2, Text("labelQuestion2"));
			Assert.Equal(Color.Red, View<Label>("labelQuestion2").TextColor);

			AfterHint();
			Assert.Equal(word, Text("labelQuestion2"));
			Assert.Equal(3, DBController.GetParameter(ParameterEnum.MaxScore));
		}

		[Fact]
		public void AWrongPictureTappedDuringTheHintStaysOutOfTheGrid()
		{
			Start();
			Tap("labelQuestion2");
			int cell = WrongCell();
			// The miss is tapped while the hint is still showing; its notice comes after the hint,
			// and the cell is empty once that notice closes.
			Tap("gameGrid", cell);
			AfterHint();
			Tap("centerArea");
			Assert.Contains("gameGrid " + cell + ": empty", Screen);
		}

		[Fact]
		public void ATapOnTheHintLeavesOnlyTheAnswerWorthNothing()
		{
			Start();
			Tap("labelQuestion2");
			// A second tap on the hint label solves the round, leaving only the answer's picture.
			Tap("labelQuestion2");
			AfterHint();
			Assert.Equal(1, Cells(Screen));
			Tap("gameGrid", AnswerCell());
			// The solved answer scores 0 and deals a new grid of twelve.
			Assert.Equal("Score: 0", Text("labelScore"));
			Assert.Equal(12, Cells(Screen));
		}

		[Fact]
		public void NineFullAnswersBringACheer()
		{
			Start();
			// Nine clean answers in a row put a line of db3.csv into labelBling.
			for (int i = 0; i < 9; i++)
				Answer();
			var cheers = GameController.setup.ReadPackageFile("db3.csv").Split('\n');
			Assert.Contains(View<Label>("labelBling").Text, cheers);
		}

		// The level's sentence, as the pieces on the puzzle page give it, tapped in order (or
		// backwards), then checked.
		static string SolvePuzzle(bool right)
		{
			// The pieces are read from the arena's labels in their on-screen order, and each word
			// is tapped at its index in that list.
			var pieces = View<AbsoluteLayout>("animationArena").Children.Cast<Label>().Select(l => l.Text.Trim()).ToList();
			var sentence = SentenceOf(pieces);
			foreach (var word in right ? sentence : Enumerable.Reverse(sentence))
				Tap("animationArena", pieces.IndexOf(word));
			Tap("buttonDone");
			return string.Join(" ", sentence);
		}

		void AtPuzzle()
		{
			Engine();
			// With 400 stored, the second puzzle box shows a picture at start, and one right
			// answer opens the puzzle page.
			DBController.SetParameter(ParameterEnum.PuzzleWords, 400);
			Start();
			Assert.Contains("puzzleBox 1: picture", Screen);
			Answer();
			Assert.IsType<PuzzlePage>(Host.Screen);
		}

		[Fact]
		public void PiecesForEveryWordOpenThePuzzleAndTheRightOrderClimbsALevel()
		{
			AtPuzzle();
			SolvePuzzle(true);
			Assert.IsType<NotificationPage>(Host.Screen);
			Assert.Equal("Tadaa!", Text("label1"));
			Assert.Equal("Level 1", Text("label2"));
			Assert.Contains("img: picture", Screen);
			Assert.Contains("buttonFacebook: picture", Screen);
			Assert.Equal(1, Game.GetLevel());
		}

		[Fact]
		public void APuzzleUnderTheAdAtARestartWaitsForItsAnswer()
		{
			AtPuzzle();
			// The restart keeps the pending puzzle in the database; the ad comes first, and
			// closing it leads back to the puzzle.
			Start(keepAd: true);
			Assert.IsType<AdPage>(Host.Screen);
			Tap("frame");
			SolvePuzzle(true);
			Assert.Equal("Level 1", Text("label2"));
		}

		[Fact]
		public void AWrongOrderShowsNoWithTheSentence()
		{
			AtPuzzle();
			var sentence = SolvePuzzle(false);
			Assert.Equal("No!", Text("label1"));
			Assert.Equal(sentence, Text("label2").Trim());
			// A wrong order shows the sentence in the notice and leaves the level at 0.
			Assert.Equal(0, Game.GetLevel());
		}

		[Fact]
		public void AFamilyReachingItsGoalGivesABadgeNotice()
		{
			AtBadge();
			Assert.IsType<NotificationPage>(Host.Screen);
			Assert.Equal("Tadaa!\n \n You get a new badge", Text("label1"));
			Assert.Equal("Haus", Text("label2"));
			Assert.Contains("img: picture", Screen);
			Assert.Contains("buttonFacebook: picture", Screen);
		}

		[Fact]
		public void LevelElevenEndsTheGameAndANewOneStarts()
		{
			Engine();
			// Starting at kLastLevel with a score of 300 puts the end notice up at once.
			DBController.SetParameter(ParameterEnum.Level, GameController.kLastLevel);
			DBController.SetParameter(ParameterEnum.Score, 300);
			Start();
			Assert.Equal("The game is over", Text("label1"));
			Assert.Equal("Play again ?", Text("label2"));

			// Closing the end notice starts a new game with score 0, level 0 and a full grid.
			Tap("centerArea");
			Assert.IsType<GamePage>(Host.Screen);
			Assert.Equal("Score: 0", Text("labelScore"));
			Assert.Equal(0, Game.GetLevel());
			Assert.Equal(12, Cells(Screen));
		}

		[Fact]
		public void TheMenuOpensHelpScoresCreditsAndTheStore()
		{
			Start();
			// The fifth child of structureGrid opens the menu; each menu item below is reached
			// this way again after its page closes.
			Tap("structureGrid", 4);
			Assert.IsType<MenuPage>(Host.Screen);
			Tap("helpGame");
			Assert.IsType<HelpPage>(Host.Screen);
			Assert.Contains("img: picture", Screen);
			Tap("img");
			Assert.IsType<GamePage>(Host.Screen);

			Tap("structureGrid", 4);
			Tap("helpPuzzle");
			Assert.IsType<HelpPage>(Host.Screen);
			Tap("img");

			Tap("structureGrid", 4);
			Tap("score");
			// The score page shows ten level pictures, and each of the three families shows zero
			// progress.
			Assert.Equal(10, Screen.Split('\n').Count(l => l.StartsWith("levelGrid ") && l.Trim().EndsWith("picture")));
			Assert.Equal(new[] { "Déieren", "Haus", "Iessen" }, Game.GetProgress().Select(f => f.Name).OrderBy(n => n));
			Assert.Equal(3, Screen.Split('\n').Count(l => l.StartsWith("progressFamily: progress 0.00")));
			Tap("hdr");

			Tap("structureGrid", 4);
			Tap("credit");
			Assert.Equal(GameController.setup.ReadPackageFile("credits.txt"), Text("labelCredit"));
			Tap("hdr");

			Tap("structureGrid", 4);
			// The store item prints the address it opens and returns to the game page.
			Tap("more");
			Assert.Contains("[open https://play.google.com/store/apps/developer?id=SynoTia+SàRL]", Output.ToString());
			Assert.IsType<GamePage>(Host.Screen);
		}

		[Fact]
		public void TheHiddenOptionGivesEveryBadgeAndQuickMode()
		{
			Start();
			Tap("structureGrid", 4);
			// The version item turns on QuickMode and fills every family up to its goal, so the
			// next answer gives a badge and exactly one puzzle piece.
			Tap("version");
			Assert.True(Game.QuickMode);
			Assert.All(Game.GetProgress(), f => Assert.True(f.CountOK >= f.CountGoal));
			Answer();
			Assert.Equal("You get a new badge", Text("label1").Split('\n').Last().Trim());
			Assert.Equal(1, Game.GetPuzzlePieces());
		}

		[Fact]
		public void ARestartResumesTheScore()
		{
			Start();
			Answer();
			Start();
			// The restart reuses the copied database and shows the stored score of 5 with the
			// engine's current question.
			Assert.Contains("DB OK!", Output.ToString());
			Assert.Equal("Score: 5", Text("labelScore"));
			Assert.Equal(Game.GetQuestion().Item2, Text("labelQuestion2"));
		}

		[Fact]
		public void ARotationPutsAFreshGamePageIn()
		{
			Engine();
			// With 200 stored, exactly the first puzzle box shows a picture.
			DBController.SetParameter(ParameterEnum.PuzzleWords, 200);
			Start();
			var page = GamePage.Instance;
			// The fresh page's piece is watched from the moment the rotation made it.
			Thread adder = null;
			// The rotation and the handler on the new page's puzzleBox run in one callback on the
			// host loop, so adder records the thread that adds the fresh page's piece.
			Host.Loop.Send(_ =>
			{
				Host.Rotate();
				View<AbsoluteLayout>("puzzleBox").ChildAdded += (sender, e) => adder = Thread.CurrentThread;
			}, null);
			Host.WaitIdle();
			// The piece must be added on the loop thread, and the screen must show the new
			// GamePage instance in place of the old one.
			Assert.Same(Host.Loop.Thread, adder);
			Assert.Contains("puzzleBox 0: picture", Screen);
			Assert.NotSame(page, GamePage.Instance);
			Assert.Same(GamePage.Instance, Host.Screen);
			Assert.Equal(Game.GetQuestion().Item2, Text("labelQuestion2"));
			Assert.Equal(12, Cells(Screen));
		}
	}
}
