/*
 * Shared colours, font sizes and names; InitStatics fills them from the game setup and device, and
 * must run before DarkColor or LightColor are read, since HorizSep reads DarkColor when built.
 */
using Xamarin.Forms;
using GameEngine;

namespace ZenvoNix
{
	public static class FormsStatics
	{
		public static Color DarkColor;
		public static Color LightColor;
		public static double SmallFont = 20;
		public static double LargeFont = 24;
		public static double HugeFont = 36;
		public static double MenuFont = 30;
		public static string ApplicationName;

		static string _ApplicationVersion = "v1.50";

		public static string ApplicationVersion
		{
			get 
			{
				return _ApplicationVersion + " - " + DBController.Instance.DBVersion.ToString();
			}
		}

		public static void InitStatics()
		{			
			var bc = GameController.setup.GetDarkColor();
			DarkColor = Color.FromRgba(bc.Item1, bc.Item2, bc.Item3, bc.Item4);

			bc = GameController.setup.GetLightColor();
			LightColor = Color.FromRgba(bc.Item1, bc.Item2, bc.Item3, bc.Item4);

			FontSizeConverter fsc = new FontSizeConverter();
			double conv = 1;

			if (Device.Idiom == TargetIdiom.Tablet)
			{
				conv *= 1.5;
			}
			// Sizes derive from the named Large size, times 1.5 on tablets: Large 20 gives 30,
			// then Huge 36, Small 25, Menu 34.5.
			LargeFont = (double)fsc.ConvertFromInvariantString("Large") * conv;
			HugeFont = LargeFont * 1.2;
			SmallFont = LargeFont / 1.2;
			MenuFont = LargeFont * 1.15;

			if (Device.OS == TargetPlatform.Android)
			{
				// The Android menu size shrinks, e.g. 34.5 to 23.
				MenuFont /= 1.5;
			}

			ApplicationName = GameController.setup.GetApplicationName();
		}
	}
}
