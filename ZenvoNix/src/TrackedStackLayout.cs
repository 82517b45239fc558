/*
 * StackLayout that, whenever a layout changes its height, publishes that height plus 50 as the
 * static OptimalHeight and applies it to the single registered item; all instances share both
 * statics.
 */
using Xamarin.Forms;

namespace ZenvoNix
{
	public class TrackedStackLayout : StackLayout
	{
		public static double OptimalHeight = -1;
		private double TrackedHeight;
		private static VisualElement TrackedItem;

		public TrackedStackLayout()
		{
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			base.LayoutChildren(x, y, width, height);
			if (TrackedHeight != Height)
			{
				TrackedHeight = Height;
				OptimalHeight = TrackedHeight + 50;
				if (TrackedItem != null)
				{
					TrackedItem.HeightRequest = OptimalHeight;
					TrackedItem.MinimumHeightRequest = OptimalHeight;
				}
			}
		}

		public static void SetTrackedItem(VisualElement inItem){
			TrackedItem = inItem;
		}
	}
}
