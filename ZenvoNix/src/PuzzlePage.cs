/*
 * Modal word-ordering puzzle. Each word becomes a tappable piece scattered in the arena's lower
 * half; tapping a scattered piece appends it to the solution, laid out in rows from the top-left,
 * and tapping a placed one removes and rescatters it. Done fades in and takes taps once all pieces
 * are placed; leaving submits the words in placement order.
 */
using System;
using Xamarin.Forms;
using GameEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace ZenvoNix
{
	public partial class PuzzlePage : ContentPage
	{
		public static bool isPuzzleDisplayed = false;

		List<CoolLabel> solution = new List<CoolLabel>();
		bool didProceed = false;
		Random r = new Random((int)(DateTime.Now.Ticks % 1000));

		public PuzzlePage()
		{
			isPuzzleDisplayed = true;
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Only the first appearance adds the done recognizer and the pieces; the page appears
			// again when a modal over it closes.
			if (animationArena.Children.Count > 0)
			{
				return;
			}
			TapGestureRecognizer tgr = new TapGestureRecognizer();
			tgr.Tapped += (sender, e) => 
			{
				Navigation.PopModalAsync(); 
			};
			buttonDone.GestureRecognizers.Add(tgr);
			buttonDone.Text = GameController.setup.TrKontroll;

			List<string> words = GameController.Instance.GetPuzzleWords();
			int i = 1;
			foreach (string w in words)
			{
				var piece = new CoolLabel();
				// The space padding is for display only; Trim strips it before the words are
				// submitted.
				piece.Text = " " + w + " ";
				piece.TextColor = Color.White;
				piece.BackgroundColor = Color.FromRgba(255, 255, 255, 100);
				piece.HorizontalOptions = LayoutOptions.Center;
				piece.VerticalOptions = LayoutOptions.Center;
				piece.FontSize = 28;

				TapGestureRecognizer tgr2 = new TapGestureRecognizer();
				// A per-iteration copy so each closure keeps its own piece number, not the
				// counter's final value.
				int idx = i; // commodo per tapped
				tgr2.Tapped += (sender, e) => 
				{
					Tapped(idx, words.Count, piece);
				};
				piece.GestureRecognizers.Add(tgr2); 
				piece.InputTransparent = false;

				animationArena.Children.Add(piece, new Point(0, 0));
				StorePiece(piece, i++, words.Count, true);
			}
		}

		protected override void OnDisappearing()
		{
			// didProceed makes sure the answer is submitted and the game goes on only once, even
			// if the page disappears again. A modal pushed over the page leaves it on the modal
			// stack, and submits nothing.
			if (!didProceed && !Navigation.ModalStack.Contains(this))
			{
				didProceed = true;
				GameController.Instance.PlayPuzzle(solution.Select(t => t.Text.Trim()).ToList());
				isPuzzleDisplayed = false;
				GamePage.Instance.Proceed();
			}
		}

		void Tapped(int pieceNum, int totalPieces, CoolLabel inPiece)
		{
			// Offsets are from the arena origin: above half height means placed, below means
			// scattered.
			if (inPiece.TranslationY < animationArena.Height / 2)
			{
				// annullare
				if (solution.Contains(inPiece))
				{
					solution.Remove(inPiece);	
					// With a piece removed, not all pieces are placed, so done is dimmed and
					// ignores taps.
					buttonDone.Opacity = 0.1;
					buttonDone.InputTransparent = true;
				} 
				StorePiece(inPiece, pieceNum, totalPieces);
				CleanSolution();
			}
			else
			{
				// aggiungere
				if (!solution.Contains(inPiece))
				{
					solution.Add(inPiece);

					if (solution.Count == totalPieces)
					{
						buttonDone.FadeTo(1, 1000);
						buttonDone.InputTransparent = false;
					}
				}
				CleanSolution();
			}
		}

		void CleanSolution()
		{
			lock (solution)
			{
				// Rows start at (10,10) and wrap when the next piece would pass the arena width,
				// stepping down by that piece's height, at least 20.
				double curX = 10;
				double curY = 10;
				foreach (CoolLabel s in solution)
				{
					if (curX + s.Width > animationArena.Width)
					{
						curX = 10;
						curY += Math.Max(20, s.Height);
					}
					s.RotateTo(0, 500);
					s.TranslateTo(curX, curY, 1000, Xamarin.Forms.Easing.CubicOut);
					curX += s.Width;
				}
			}
		}

		void StorePiece(CoolLabel inPiece, int pieceNum, int totalPieces, bool isInit = false)
		{
			// E.g. 4 pieces: piece 1 aims near x 0.2W and piece 4 near 0.8W, minus up to W/40; y
			// lands between 0.5H and 0.9H.
			double finX = animationArena.Width * (pieceNum * 4) / (totalPieces * 5) - animationArena.Width / 40 * r.NextDouble();
			double finY = animationArena.Height / 2 + animationArena.Height / 10 * r.NextDouble() * 4;

			if (isInit)
			{
				// On first placement the position computed above is dropped; the call reruns once
				// after 200 ms on the UI context.
				Task.Delay(200).ContinueWith((t) =>
					{
						StorePiece(inPiece, pieceNum, totalPieces, false);
					}, TaskScheduler.FromCurrentSynchronizationContext());
			}
			else
			{
				inPiece.TranslateTo(finX, finY, 1000, Xamarin.Forms.Easing.CubicOut);
				inPiece.RotateTo(100 * (r.NextDouble() - 0.5), 700);
			}
		}
	}
}
