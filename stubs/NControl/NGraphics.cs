// Stand-in for NGraphics (not served): the colour, geometry and canvas members that HorizSep and
// NControlViewRenderer use. Colour parts are fractions from 0 to 1.
namespace NGraphics
{
	public struct Color
	{
		public double Red, Green, Blue, Alpha;

		public Color(double red, double green, double blue, double alpha = 1)
		{
			Red = red;
			Green = green;
			Blue = blue;
			Alpha = alpha;
		}
	}

	public struct Point
	{
		public double X, Y;

		public Point(double x, double y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Rect
	{
		public double X, Y, Width, Height;

		public Rect(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public double Left { get { return X; } }
		public double Right { get { return X + Width; } }
	}

	public interface ICanvas
	{
		void DrawLine(double x1, double y1, double x2, double y2, Color color, double width);

		void FillRectangle(Rect rect, Color color);
	}
}
