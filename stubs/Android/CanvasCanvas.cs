// Stand-in for NGraphics' Android canvas: NGraphics drawing onto an Android canvas.
namespace NGraphics
{
	public class CanvasCanvas : ICanvas
	{
		readonly Android.Graphics.Canvas canvas;

		public CanvasCanvas(Android.Graphics.Canvas inCanvas)
		{
			canvas = inCanvas;
		}

		static Android.Graphics.Paint Paint(Color color, double width = 0)
		{
			return new Android.Graphics.Paint
			{
				Color = new Android.Graphics.Color((int)(color.Red * 255), (int)(color.Green * 255), (int)(color.Blue * 255), (int)(color.Alpha * 255)),
				StrokeWidth = (float)width
			};
		}

		public void DrawLine(double x1, double y1, double x2, double y2, Color color, double width)
		{
			canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, Paint(color, width));
		}

		public void FillRectangle(Rect rect, Color color)
		{
			// Only records the corners and color on the stub canvas; nothing is filled or painted.
			canvas.DrawRect((float)rect.Left, (float)rect.Y, (float)rect.Right, (float)(rect.Y + rect.Height), Paint(color));
		}
	}
}
