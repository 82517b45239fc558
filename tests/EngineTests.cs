/*
 * Exercises GameController and DBController directly, with no screens: the first database copy and
 * its version migration, scoring of right and wrong pictures, hints and solves, the puzzle, badges
 * and the end of the game. Each test starts in a fresh HOME through Device, and Forget followed by
 * Engine acts as a restart, so anything that survives it was read back from the database. A round
 * goes GetQuestion, then Play with a row and column, then NotificationDone before WhatsNext moves
 * to the next phase.
 */
using System.Collections.Generic;
using System.Linq;
using GameEngine;
using Xunit;

namespace Tests
{
	public class EngineTests : Device
	{
		[Fact]
		public void FirstStartCopiesThePackagedDatabaseAndRecordsItsVersionThenKeepsIt()
		{
			// On a new HOME, Engine finds no database, copies the packaged one, prints the
			// migration line and stores version 1.
			Engine();
			Assert.Contains("Mirating to 1", Output.ToString());
			Assert.Equal(1, DBController.GetParameter(ParameterEnum.Version));
			Assert.Equal(36, DBController.GetCollection<WelnozoTranslate>().Count);

			// Output still holds the first run's lines, so only the second run's message is
			// checked.
			Forget();
			Engine();
			Assert.Contains("DB OK!", Output.ToString());
		}

		[Fact]
		public void ALowerStoredVersionMigratesAndKeepsScoresAndParameters()
		{
			// Version is set to 0 last, after the other writes, so the next start sees an older
			// database that still holds a score, a level and one counted word.
			Engine();
			DBController.SetParameter(ParameterEnum.Score, 42);
			DBController.SetParameter(ParameterEnum.Level, 3);
			var word = DBController.GetCollection<WelnozoTranslate>()[5];
			word.CountOK = 2;
			DBController.Update(word);
			DBController.SetParameter(ParameterEnum.Version, 0);

			Forget();
			Engine();
			// Output keeps both runs, so splitting on the message gives three parts for its two
			// appearances.
			Assert.Equal(2, Output.ToString().Split("Mirating to 1").Length - 1);
			Assert.Equal(42, Game.GetScore());
			Assert.Equal(3, Game.GetLevel());
			Assert.Equal(2, DBController.GetObjectByID<WelnozoTranslate>(word.Id).CountOK);
			Assert.Equal(1, DBController.GetParameter(ParameterEnum.Version));
		}

		[Fact]
		public void ARightPictureScoresTheRoundAndCountsTheWord()
		{
			var game = Engine();
			Assert.Equal(PhaseEnum.GuessWord, game.WhatsNext());
			var question = game.GetQuestion();
			// The engine's LastWord parameter names the word in play, and GetChildren loads its
			// Word through the foreign key so its name can be compared with the question.
			var word = DBController.GetObjectByID<WelnozoTranslate>(DBController.GetParameter(ParameterEnum.LastWord));
			DBController.GetChildren(word);
			Assert.Equal(word.Word.Name, question.Item2);
			Assert.Contains(question.Item1, new[] { "den", "de", "d'" });

			// Cells are numbered 0 to 11 across rows of three, so cell 7, for example, is row 2,
			// column 1.
			int cell = AnswerCell();
			game.Play(cell / 3, cell % 3);
			Assert.Equal(PhaseEnum.Good, game.WhatsNext());
			// A clean first pick earns the whole MaxScore of 5 and counts the word once.
			Assert.Equal(5, game.GetScore());
			Assert.Equal(1, DBController.GetObjectByID<WelnozoTranslate>(word.Id).CountOK);
		}

		[Fact]
		public void AWrongPictureCostsOneThenTwoAndLeavesTheGrid()
		{
			var game = Engine();
			game.GetQuestion();
			// WrongCell skips empty cells and the answer, so it is looked up again after each
			// miss.
			int wrong = WrongCell();
			game.Play(wrong / 3, wrong % 3);
			Assert.Equal(PhaseEnum.Wrong, game.WhatsNext());
			game.NotificationDone();
			// Only NotificationDone empties the missed cell, and the first miss lowers MaxScore
			// from 5 to 4.
			Assert.Equal("", game.GetGrid()[wrong / 3][wrong % 3]);
			Assert.Equal(4, DBController.GetParameter(ParameterEnum.MaxScore));

			wrong = WrongCell();
			game.Play(wrong / 3, wrong % 3);
			game.NotificationDone();
			// The second miss lowers MaxScore by 2, from 4 to 2, and two of the twelve pictures
			// are gone.
			Assert.Equal(2, DBController.GetParameter(ParameterEnum.MaxScore));
			Assert.Equal(10, game.GetGrid().SelectMany(r => r).Count(i => i != ""));

			int cell = AnswerCell();
			game.Play(cell / 3, cell % 3);
			// The right pick after two misses earns the lowered MaxScore of 2, and the word's
			// CountOK stays at 0.
			Assert.Equal(2, game.GetScore());
			Assert.Equal(0, DBController.GetObjectByID<WelnozoTranslate>(DBController.GetParameter(ParameterEnum.LastWord)).CountOK);
		}

		[Fact]
		public void AHintCostsTwoAndASolveLeavesOnlyTheAnswerForNothing()
		{
			var game = Engine();
			game.GetQuestion();
			// A hint shows the word and its translation and lowers MaxScore from 5 to 3.
			game.Hit();
			Assert.Equal(PhaseEnum.Hit, game.WhatsNext());
			var word = DBController.GetObjectByID<WelnozoTranslate>(DBController.GetParameter(ParameterEnum.LastWord));
			DBController.GetChildren(word);
			Assert.Equal(new System.Tuple<string, string>(word.Word.Name, word.Translation.Name), game.GetSolution());
			Assert.Equal(3, DBController.GetParameter(ParameterEnum.MaxScore));

			game.NotificationDone();
			// Solve clears every picture except the answer, and picking it earns nothing.
			game.Solve();
			game.NotificationDone();
			var shown = game.GetGrid().SelectMany(r => r).Where(i => i != "").ToList();
			Assert.Equal(new[] { word.Img }, shown);
			int cell = AnswerCell();
			game.Play(cell / 3, cell % 3);
			Assert.Equal(PhaseEnum.Good, game.WhatsNext());
			Assert.Equal(0, game.GetScore());
		}

		// The sentence of the current puzzle, from the pieces handed out.
		static List<string> Sentence(GameController game)
		{
			// GetPuzzleWords hands out the pieces unordered, so SentenceOf finds the db2.csv
			// sentence made of the same words.
			return SentenceOf(game.GetPuzzleWords());
		}

		/// <summary>
		/// The parameters are written first, then the engine is restarted over them, and the test
		/// reads 9 pieces back from the stored 200 * 9; one right answer then opens the puzzle.
		/// </summary>
		static GameController AtPuzzle(int level)
		{
			Engine();
			DBController.SetParameter(ParameterEnum.Level, level);
			DBController.SetParameter(ParameterEnum.PuzzleWords, 200 * 9);
			Forget();
			var game = Engine();
			Assert.Equal(9, game.GetPuzzlePieces());
			game.GetQuestion();
			int cell = AnswerCell();
			game.Play(cell / 3, cell % 3);
			game.NotificationDone();
			Assert.Equal(PhaseEnum.Puzzle, game.WhatsNext());
			return game;
		}

		[Fact]
		public void EnoughPiecesOpenThePuzzleAndTheRightOrderRaisesTheLevel()
		{
			var game = AtPuzzle(0);
			// The pieces in sentence order raise the level from 0 to 1 and use up all of the
			// pieces.
			game.PlayPuzzle(Sentence(game));
			Assert.Equal(PhaseEnum.NextLevel, game.WhatsNext());
			Assert.Equal(1, game.GetLevel());
			Assert.Equal(0, game.GetPuzzlePieces());
		}

		[Fact]
		public void AWrongOrderKeepsTheLevelAndShowsThePreviousSentence()
		{
			var game = AtPuzzle(0);
			var sentence = Sentence(game);
			// Reversing the sentence gives a wrong order whenever it has two or more distinct
			// words.
			game.PlayPuzzle(Enumerable.Reverse(sentence).ToList());
			Assert.Equal(PhaseEnum.WrongPuzzle, game.WhatsNext());
			Assert.Equal(0, game.GetLevel());
			// GetPuzzleSolution may be padded, so it is trimmed before it is compared with the
			// sentence.
			Assert.Equal(string.Join(" ", sentence), game.GetPuzzleSolution().Trim());
			game.NotificationDone();
			Assert.Equal(PhaseEnum.GuessWord, game.WhatsNext());
		}

		[Fact]
		public void AFamilyReachingItsGoalGivesItsBadgeOnce()
		{
			// Every Haus word except the first is already counted, so answering that first word
			// reaches the family's goal.
			LastWordOfHaus();
			Forget();
			var game = Engine();
			game.GetQuestion();
			int cell = AnswerCell();
			game.Play(cell / 3, cell % 3);
			game.NotificationDone();
			Assert.Equal(PhaseEnum.GetBadge, game.WhatsNext());
			Assert.Equal("Haus", game.GetBadge());
			// A second GetBadge call returns an empty string, so the badge is handed out only
			// once.
			Assert.Equal("", game.GetBadge());
			game.NotificationDone();
			Assert.Equal(PhaseEnum.GuessWord, game.WhatsNext());
		}

		[Fact]
		public void TheLastPuzzleEndsTheGameAndTheNextStartsAfresh()
		{
			// Solving the puzzle at kLastLevel - 1 finishes the last level.
			var game = AtPuzzle(GameController.kLastLevel - 1);
			game.PlayPuzzle(Sentence(game));
			Assert.Equal(PhaseEnum.TheEnd, game.WhatsNext());
			Assert.Equal(0, game.GetPuzzlePieces());

			// Closing the end notice resets the level, the score and every word's CountOK to 0.
			game.NotificationDone();
			Assert.Equal(PhaseEnum.GuessWord, game.WhatsNext());
			Assert.Equal(0, game.GetLevel());
			Assert.Equal(0, game.GetScore());
			Assert.All(DBController.GetCollection<WelnozoTranslate>(), w => Assert.Equal(0, w.CountOK));
		}
	}
}
