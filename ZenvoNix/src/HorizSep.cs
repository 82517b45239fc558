/*
 * Full-width, 10-high strip on white that draws a repeating zigzag in DarkColor, read once in the
 * constructor.
 */
using Xamarin.Forms;
using NGraphics;
using Rect = NGraphics.Rect;

namespace ZenvoNix
{
	public class HorizSep : NControlView
	{	
		NGraphics.Color col;
		public HorizSep()
		{
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.Start;
			HeightRequest = 10;
			MinimumHeightRequest = 10;
			BackgroundColor = Xamarin.Forms.Color.White;
			col = new NGraphics.Color(FormsStatics.DarkColor.R, FormsStatics.DarkColor.G, FormsStatics.DarkColor.B);
		}

		public override void Draw(ICanvas canvas, Rect rect)
		{
			double unit = 11;
			double yOff = -2;
			double h = 8;
			double extra = 5;

			// Ends snap to multiples of 11 and reach 5 past each edge so the zigzag fills the
			// width; e.g. Left 3, Right 100 gives start -5, end 104.
			double start = rect.Left - extra - rect.Left % unit;
			double end = rect.Right + extra - rect.Right % unit;

			for (double i = start; i <= end; i += unit)
			{
				canvas.DrawLine(i, yOff, i + unit + extra, h + yOff, col, 2);
				canvas.DrawLine(i + unit + extra, h + yOff, i + unit, yOff, col, 2);
			}
		}
	}
}
