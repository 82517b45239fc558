/*
 * Shows the current question, a 4×3 grid of tappable pictures, the score and a row of puzzle
 * pieces, and drives the game by asking GameController for the next phase after each user action.
 * Proceed is the hub: grid taps, question-label taps, timers and modal-push continuations all call
 * back into it. It then either refreshes the question, score and grid, or pushes a
 * NotificationPage, a PuzzlePage or the answer display, whose follow-up calls NotificationDone and
 * Proceed again. Grid and puzzle work runs under locks, with continuations marshalled onto the UI
 * synchronization context.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Xamarin.Forms;

using GameEngine;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoNix
{
	public partial class GamePage : ContentPage
	{
		PhaseEnum currentState;
		/// <summary>
		/// Set by every constructor; once the page has appeared, a size change replaces it with a
		/// freshly built page.
		/// </summary>
		public static GamePage Instance;
		/// <summary>
		/// Stays true until the first OnAppearing; Refresh uses it to choose between resizing the
		/// grid and rebuilding the whole page.
		/// </summary>
		bool isInitializing = true;
		/// <summary>
		/// Starts at -1 so the first UpdatePuzzle always lays the pieces out.
		/// </summary>
		int oldPuzzleValue = -1;

		/// <summary>
		/// Static so the ad schedule survives page rebuilds; null means the first appearance checks
		/// for an ad at once.
		/// </summary>
		static DateTime? nextAd;

		List<Image> puzzlePieces = new List<Image>();
		object puzzleLock = new object();

		/// <summary>
		/// True while ShowHitSolve shows the answer; it changes what a tap on the question labels
		/// does.
		/// </summary>
		bool isHitVisible = false;
		/// <summary>
		/// Cancels the delayed Proceed that ShowHitSolve schedules; a new source is made for each
		/// display.
		/// </summary>
		CancellationTokenSource hitTimer = new CancellationTokenSource ();
		/// <summary>
		/// Static, and -1 means no score seen yet, so the first score is written without a delta
		/// animation and a rebuilt page does not animate again.
		/// </summary>
		static int oldScore = -1;

		/// <summary>
		/// Latest score, written to the label by EndAnimation when the delta animation ends.
		/// </summary>
		static int newScore;

		/// <summary>
		/// Blocks overlapping bling animations and makes AnimateScore wait until the bling has
		/// faded.
		/// </summary>
		bool isBlinging = false;
		CoolLabel blingLabel;
		CoolLabel deltaLabel;

		List<List<string>> lastGrid;
		object gridLock = new object();

		/// <summary>
		/// Twelve grid images in row-major order, so cell (i, j) is at index i*3+j.
		/// </summary>
		List<Image> gridCells = new List<Image>();

		/// <summary>
		/// Both question labels share one tap recognizer, the menu icon goes in column 0 and the
		/// play icon in column 2 of row 1, and the play icon is hidden when the setup is not vocal.
		/// </summary>
		public GamePage()
		{
			Instance = this;
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar(this, false);

			TapGestureRecognizer recognizer = new TapGestureRecognizer();
			recognizer.Tapped += (sender, e) => { this.HitTap(); }; 

			this.labelQuestion2.GestureRecognizers.Add (recognizer);
			this.labelQuestion1.GestureRecognizers.Add (recognizer);

			Image menu = new Image () {
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromStream(() => GameController.setup.GetImageStream ("menu.png")),
			};
			structureGrid.Children.Add (new ContentView {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 5,
				Content = menu,
			}, 0, 1);

			Image play = new Image () {
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromStream(() => GameController.setup.GetImageStream ("play.png")),
			};
			if (!GameController.setup.IsVocal) {
				play.IsVisible = false;
			}
			structureGrid.Children.Add (new ContentView {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 5,
				Content = play,
			}, 2, 1);

			TapGestureRecognizer mRecognizer = new TapGestureRecognizer();
			mRecognizer.Tapped += (sender, e) => { this.ShowMenu(); }; 
			menu.GestureRecognizers.Add (mRecognizer);

			TapGestureRecognizer pRecognizer = new TapGestureRecognizer();
			// The play icon vanishes for 100 ms as tap feedback while the question sound is
			// replayed at forced volume.
			pRecognizer.Tapped += async (sender, e) => { 
				play.Opacity = 0;
				PlaySound(true);
				await Task.Delay(100);
				play.Opacity = 1;
			}; 
			play.GestureRecognizers.Add (pRecognizer);

			this.SizeChanged += (object sender, EventArgs e) => this.Refresh ();

			this.UpdatePuzzle ();
		}

		/// <summary>
		/// Before the first appearance, the grid width is set to the smaller page side. After that,
		/// any size change builds a new GamePage and installs it as the detail page. A height above
		/// 700 scales the second label's font, e.g. height 800 gives HugeFont × 1.5.
		/// </summary>
		private void Refresh()
		{
			if (this.isInitializing) {
				this.gameGrid.WidthRequest = Math.Min (Width, Height);
			}else{
				Instance = new GamePage ();
				MasterPage.Instance.Detail = Instance;
			}

			if (Height > 700) {
				this.labelQuestion2.FontSize = FormsStatics.HugeFont * 1.5;
			} else {
				this.labelQuestion2.FontSize = FormsStatics.HugeFont;
			}
		}

		private void ShowMenu()
		{
			// Setting false first makes the next assignment a real change, so the pane opens even
			// when the flag already read true.
			MasterPage.Instance.IsPresented = false;
			MasterPage.Instance.IsPresented = true;
		}

		/// <summary>
		/// The sound file is the current play image id padded to three characters, e.g. "7" gives
		/// "007.mp3"; nothing plays unless the setup is vocal.
		/// </summary>
		private void PlaySound (bool inForceVolume)
		{
			if (GameController.setup.IsVocal) {
				string snd = GameController.Instance.GetCurrentPlayImg ().PadLeft (3, '0') + ".mp3";
				GameController.platform.PlaySnd (GameController.setup.GetSoundStream (snd), inForceVolume);
			}
		}

		/// <summary>
		/// With no answer on show, a tap during GuessWord asks for a hint through Hit, and Proceed
		/// then shows the resulting phase. While the answer is on show, the tap cancels the pending
		/// timer, acknowledges the phase and continues as a solve.
		/// </summary>
		private void HitTap ()
		{
			if (!this.isHitVisible) {
				if (GameController.Instance.WhatsNext () == PhaseEnum.GuessWord) {
					GameController.Instance.Hit ();
				}
				this.Proceed ();
			} else {
				this.hitTimer.Cancel ();
				GameController.Instance.NotificationDone ();
				this.SolveTap ();
			}
		}

		private void SolveTap()
		{
			if (GameController.Instance.WhatsNext () == PhaseEnum.GuessWord) {
				GameController.Instance.Solve ();
			}
			this.Proceed ();
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// Proceed runs before isInitializing is cleared, so size changes during the first
			// layout only resize the grid.
			this.Proceed ();
			this.isInitializing = false;

			this.AdManager ();
		}

		/// <summary>
		/// When no ad time is set or it has passed, the platform is asked for an ad file. If one is
		/// found it is shown modally and the next check waits a day; if not, the check is retried
		/// after ten minutes.
		/// </summary>
		public async void AdManager()
		{
			if (!nextAd.HasValue || nextAd.Value < DateTime.Now) {
				string adPath = await GameController.platform.GetAdFileToDisplay (GameController.setup.IsVocal, GameController.setup.GetApplicationName ());
				if (adPath != null) {
					nextAd = DateTime.Now.AddDays (1);
					Navigation.PushModalAsync (new AdPage (adPath));
				} else {
					nextAd = DateTime.Now.AddMinutes (10);
				}
			}
		}

		public async void Proceed()
		{
			// The bling runs independently of the phase and is guarded by isBlinging.
			if (GameController.Instance.ShouldIBling ()) {
				this.AnimateBling ();
			}
			currentState = GameController.Instance.WhatsNext ();
			switch (currentState) {
			case PhaseEnum.GuessWord:
				this.SetQuestion (GameController.Instance.GetQuestion ());
				this.UpdateScore (GameController.Instance.GetScore ());
				this.UpdateGrid (GameController.Instance.GetGrid ());
				// Polling every 200 ms keeps the question sound from playing while a notification
				// or puzzle page is open.
				while (NotificationPage.NotificationShown || PuzzlePage.isPuzzleDisplayed) {
					await Task.Delay (200);
				}
				this.PlaySound (false);
				break;
			// Good is acknowledged immediately and the next phase is handled by a recursive
			// call.
			case PhaseEnum.Good:
				GameController.Instance.NotificationDone ();
				Proceed ();
				break;
			case PhaseEnum.Wrong:
				this.ShowSplash (false, GameController.setup.TrNo + "!", this.labelQuestion1.Text + "\n" + this.labelQuestion2.Text);
				break;
			case PhaseEnum.Hit:
				this.ShowHitSolve (false);
				break;
			case PhaseEnum.Solve:
				this.ShowHitSolve (true);
				break;
			case PhaseEnum.Puzzle:
				this.ShowPuzzle ();
				break;
			case PhaseEnum.NextLevel:
				// The level image name is built from the level number, e.g. level 3 gives
				// "Level_3.png".
				this.ShowSplash (true, "Tadaa!", "Level " + GameController.Instance.GetLevel ().ToString(), "Level_" + GameController.Instance.GetLevel ().ToString() + ".png", "Level " + GameController.Instance.GetLevel ().ToString());
				break;
			case PhaseEnum.WrongPuzzle:
				this.ShowSplash (false, GameController.setup.TrNo + "!", GameController.Instance.GetPuzzleSolution ());
				break;
			case PhaseEnum.TheEnd:
				this.ShowSplash (false, GameController.setup.TrEndOfGame, GameController.setup.TrWouldYouLikeToRestart, "end.png");
				break;
			case PhaseEnum.GetBadge:
				string badge = GameController.Instance.GetBadge ();
				this.ShowSplash (true, "Tadaa!\n \n " + GameController.setup.TrYouGetABadge, badge, this.GetSourceBadge (badge), GameController.setup.TrYouGetABadge + " " + badge);
				break;
			}
		}

		/// <summary>
		/// Folds ë and é to e before building the file name, e.g. "Café" gives "F_Cafe.png".
		/// </summary>
		private string GetSourceBadge (string inName)
		{
			string actualName = inName.Replace ("ë", "e");
			actualName = actualName.Replace ("é", "e");
			return "F_" + actualName + ".png";
		}

		private void ShowPuzzle()
		{
			// Skips the push when a puzzle page is already displayed, so repeated Proceed calls do
			// not stack puzzle pages.
			if (!PuzzlePage.isPuzzleDisplayed) {
				this.Navigation.PushModalAsync (new PuzzlePage ());
			}
		}

		private void ShowHitSolve(bool inSolve)
		{
			// Guards against starting a second hint timer while the answer is already displayed; a
			// solve replaces the hint's cancelled timer. The flag clears only after the timed Proceed
			// runs.
			if (inSolve || !this.isHitVisible) {
				this.isHitVisible = true;
				Tuple<string, string> sol = GameController.Instance.GetSolution ();
				this.labelQuestion1.Text = sol.Item1;
				this.labelQuestion2.Text = sol.Item2;
				this.labelQuestion2.TextColor = Color.Red;
				// A fresh source per display means cancelling an earlier timer cannot stop this
				// one.
				this.hitTimer = new CancellationTokenSource ();
				// After 1000 ms on the UI context, this acknowledges the phase and proceeds, then
				// clears the flag; a cancelled token keeps it from running.
				Task.Delay (1000).ContinueWith (t => {
					GameController.Instance.NotificationDone ();
					this.Proceed ();
					this.isHitVisible = false;
				}, this.hitTimer.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext ());
			}
		}

		public void ShowSplash(bool withShare, string inText, string inText2 = null, string inImage = null, string inTextShare = null)
		{
			// The continuation runs when the push task completes, not when the page closes. The
			// GuessWord branch of Proceed then waits for NotificationShown to clear before playing
			// sound.
			this.Navigation.PushModalAsync (new NotificationPage(withShare, inText, inText2, inImage, inTextShare)).ContinueWith(t => {
				GameController.Instance.NotificationDone ();
				this.Proceed();
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		/// <summary>
		/// A null or empty first line becomes a single space, and the second label takes the first
		/// label's colour again, replacing the red set by ShowHitSolve.
		/// </summary>
		public void SetQuestion(Tuple<string, string> inQuestion)
		{
			if (inQuestion.Item1 != null && inQuestion.Item1 != string.Empty) {
				this.labelQuestion1.Text = inQuestion.Item1;
			} else {
				this.labelQuestion1.Text = " ";
			}
			this.labelQuestion2.Text = inQuestion.Item2;
			this.labelQuestion2.TextColor = this.labelQuestion1.TextColor;
		}

		/// <summary>
		/// A change animates the difference, e.g. old 10 and new 15 floats "+5". The first score,
		/// or an unchanged one, is written directly. The puzzle pieces are refreshed either way.
		/// </summary>
		public void UpdateScore(int i)
		{
			newScore = i;
			if (oldScore != -1 && oldScore != i) {
				this.AnimateScore(i-oldScore);
			}else{
				this.labelScore.Text = "Score: " + i;
			}
			oldScore = i;
			this.UpdatePuzzle ();
		}

		/// <summary>
		/// labelBling is captured on first use, and its GetBling text is shown fully opaque for 500
		/// ms before the fade starts.
		/// </summary>
		public void AnimateBling()
		{
			if (isBlinging) {
				return;
			}
			this.isBlinging = true;
			if (this.blingLabel == null) {
				blingLabel = this.labelBling;
				this.blingLabel.InputTransparent = false;
			}
			this.blingLabel.Text = GameController.Instance.GetBling ();
			this.blingLabel.IsVisible = true;
			this.blingLabel.Opacity = 1;
			Task.Delay (500).ContinueWith (t => {
				this.StartBlingAnimation ();
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		public void StartBlingAnimation()
		{
			// After the one-second fade the label stops taking input and is emptied, and the flag
			// is cleared so the next bling can run.
			this.blingLabel.FadeTo (0, 1000, Easing.CubicIn).ContinueWith (t => {
				this.blingLabel.InputTransparent = true;
				this.blingLabel.Text = string.Empty;
				this.isBlinging = false;
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		public void AnimateScore(int delta)
		{
			// On first use, labelScoreDelta is moved to the centre of animationArena based on the
			// sizes at that moment.
			if (this.deltaLabel == null) {
				this.deltaLabel = this.labelScoreDelta;
				this.animationArena.Children.Remove (deltaLabel);
				this.animationArena.Children.Add (deltaLabel, new Point ((animationArena.Width - deltaLabel.Width) / 2, (animationArena.Height - deltaLabel.Height) / 2));
				this.deltaLabel.IsVisible = true;
				deltaLabel.InputTransparent = true;
			}
			this.deltaLabel.Text = "+" + delta;
			this.deltaLabel.TranslationX = 0;
			this.deltaLabel.TranslationY = 0;
			this.deltaLabel.Scale = 1;
			this.deltaLabel.Opacity = 1;
			// The 1000 ms wait while a bling runs keeps the two floating labels from overlapping.
			int delay = 10;
			if (isBlinging) {
				delay = 1000;
			}
			Task.Delay (delay).ContinueWith (t => {
				this.StartAnimation ();
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		public async void StartAnimation ()
		{
			// The label rises by the arena height divided by 2.2 while shrinking to 0.3 over 1100
			// ms; only the scale animation triggers EndAnimation.
			this.deltaLabel.TranslateTo (0, -this.animationArena.Height / 2.2, 1100, Easing.CubicOut);
			this.deltaLabel.ScaleTo (0.3, 1100).ContinueWith (EndAnimation, TaskScheduler.FromCurrentSynchronizationContext());
		}

		private void EndAnimation(Task<bool> t)
		{
			this.deltaLabel.Opacity = 0;
			this.labelScore.Text = "Score: " + newScore;
		}

		public void UpdatePuzzle()
		{
			// The piece count is reconciled under puzzleLock on the UI context, which alone may change
			// the box; the continuation lays the pieces out only when the box contents were changed.
			Task.Factory.StartNew(() => {
				bool ret = false;
				lock (this.puzzleLock) {
					int newVal = GameController.Instance.GetPuzzlePieces ();
					while (newVal > this.puzzlePieces.Count) {
						Image i = new Image ();
						// Piece images cycle through three files, e.g. the fourth piece (count 3)
						// uses puzzle1.png.
						string pieceName = "puzzle" + ((this.puzzlePieces.Count % 3) + 1) + ".png";
						i.Source = ImageSource.FromStream(() => GameController.setup.GetImageStream (pieceName));
						this.puzzlePieces.Add (i);
						i.HeightRequest = 40;
					}
					// Layout is redone when the count changed or the box disagrees with it. Pieces
					// past newVal are removed, and missing ones are added at (50, 10) with
					// translation reset so MovePuzzle slides them from there.
					if (newVal != this.oldPuzzleValue || newVal != this.puzzleBox.Children.Count) {
						for (int j = 0; j < this.puzzlePieces.Count; j++) {
							if (j >= newVal) {
								if (this.puzzleBox.Children.Contains (this.puzzlePieces [j])) {
									this.puzzleBox.Children.Remove (this.puzzlePieces [j]);
								}
							} else {
								if (!this.puzzleBox.Children.Contains (this.puzzlePieces [j])) {
									this.puzzleBox.Children.Add(this.puzzlePieces[j], new Point(50, 10));
									this.puzzlePieces [j].TranslationX = 0;
									this.puzzlePieces [j].TranslationY = 0;
								}
							}
						}
						ret = true;
					} else {
						ret = false;
					}
					this.oldPuzzleValue = newVal;
				}
				return ret;
			}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext ()).ContinueWith (async t => {
				if (await t) {
					this.MovePuzzle ();
				}
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		/// <summary>
		/// Items are spaced at 1.7/3 of the first piece's width, and the margin centres the row.
		/// For example, with box width 300, spacing 20 and 5 pieces, the margin is 100. The last
		/// child moves to 100, the next to 120, and so on, with durations staggered by 50 ms.
		/// </summary>
		public void MovePuzzle()
		{
			if (this.puzzleBox.Children.Count > 0) {
				double width = this.puzzleBox.Width;
				double itemWidth = this.puzzlePieces [0].Width * 1.7 / 3;
				int count = this.puzzleBox.Children.Count;
				double marginWidth = (width - (itemWidth * count)) / 2;
				for (int i = 0; i < count; i++) {
					this.puzzleBox.Children [count - i - 1].TranslateTo (marginWidth + (itemWidth * i)  - this.puzzleBox.Children [count - i - 1].X, 0, (uint)(1000+(i*50)));
				}
			}
		}

		/// <summary>
		/// The file name is "a" plus the padded name, e.g. "12" gives "a012.png". Any exception
		/// yields null, which leaves that cell blank. The stream is opened once here and returned
		/// by the factory.
		/// </summary>
		private ImageSource GetImage(string inImgName)
		{
			try{
				Stream str = GameController.setup.GetImageStream ("a" + inImgName.PadLeft (3, '0') + ".png");
				return ImageSource.FromStream (()=>str);
			}catch{
			}
			return null;
		}

		public async void UserClick(int i, int j)
		{
			// Row-major lookup, e.g. row 2, column 1 is cell 7; the grey background flashes for 10
			// ms before the click is handled.
			Image image = this.gridCells[i*3+j];
			image.BackgroundColor = Color.Gray;
			await Task.Delay (10).ContinueWith (t => {
				this.EndUserClick (i, j, image);
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		public void EndUserClick(int i, int j, Image inImage)
		{
			inImage.BackgroundColor = Color.Transparent;
			// A picture tapped while the answer is on show ends that display and its timer.
			this.hitTimer.Cancel ();
			this.isHitVisible = false;
			// The move is played before Proceed reads the resulting phase.
			GameController.Instance.Play (i, j);
			this.Proceed ();
		}

		/// <summary>
		/// On a background task under gridLock, the new grid is compared cell by cell with the last
		/// one. The loops follow lastGrid's shape, so inGrid needs at least as many rows and
		/// columns. An identical grid returns false and leaves the cells untouched; otherwise
		/// images are loaded off the UI thread.
		/// </summary>
		public void UpdateGrid(List<List<string>> inGrid)
		{
			List<ImageSource> gridItems = new List<ImageSource> ();
			Task.Factory.StartNew (() => {
				lock (this.gridLock) {
					if (this.lastGrid != null) {
						bool comp = true;
						int i = 0;
						foreach(List<string> line in this.lastGrid){
							int j = 0;
							foreach(string str in line){
								if(inGrid[i][j] != str){
									comp = false;
								}
								j++;
							}
							i++;
						}
						if(comp){
							return false;
						}
					}
					this.lastGrid = inGrid;
					foreach (List<string> lstr in inGrid) {
						foreach (string str in lstr) {
							if (str != null && str != string.Empty) {
								gridItems.Add (this.GetImage (str));
							}else{
								gridItems.Add(null);
							}
						}
					}
				}
				return true;
			}).ContinueWith (async t => {
				if (await t) { 
					// The cells are created once as 4 rows × 3 columns. Each handler captures its
					// own copies ri and rj, so a tap reports that cell and not the loop's final
					// values.
					if (this.gridCells.Count < 12) {
						for (int i = 0; i < 4; i++) {
							for (int j = 0; j < 3; j++) {
								Image img = new Image ();
								img.Aspect = Aspect.AspectFit;
								TapGestureRecognizer tgr = new TapGestureRecognizer ();
								int ri = i;
								int rj = j;
								tgr.Tapped += (object sender, EventArgs e) => {
									this.UserClick(ri,rj);
								};
								img.GestureRecognizers.Add(tgr);
								this.gameGrid.Children.Add (img, j, i);
								this.gridCells.Add (img);
							}
						}
					}
					// Sources are assigned only when the grid yields exactly 12 entries, matching
					// gridCells one for one.
					if (gridItems.Count == 12) {
						for (int i = 0; i < gridItems.Count; i++) {
							this.gridCells [i].Source = gridItems [i];
						}
					}
				}
			}, TaskScheduler.FromCurrentSynchronizationContext ());

		}
	}
}
