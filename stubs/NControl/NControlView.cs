// Stand-in for NControl (not served): a Forms view that its platform renderer draws through
// Draw and that takes touches. It sits in the namespace where the program looks it up.
using System;
using System.Collections.Generic;
using NGraphics;

namespace ZenvoNix
{
	public class NControlView : Xamarin.Forms.ContentView
	{
		/// <summary>
		/// Raised by Invalidate; the renderer redraws.
		/// </summary>
		public event EventHandler OnInvalidate;

		public virtual void Draw(ICanvas canvas, Rect rect)
		{
		}

		public void Invalidate()
		{
			OnInvalidate?.Invoke(this, EventArgs.Empty);
		}

		public virtual bool TouchesBegan(IEnumerable<Point> points)
		{
			return false;
		}

		public virtual bool TouchesMoved(IEnumerable<Point> points)
		{
			return false;
		}

		public virtual bool TouchesEnded(IEnumerable<Point> points)
		{
			return false;
		}

		public virtual bool TouchesCancelled(IEnumerable<Point> points)
		{
			return false;
		}
	}
}
