/*
 * Gives every CoolLabel's native text view one shared typeface loaded from the app's assets.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

[assembly: ExportRenderer(typeof(ZenvoNix.CoolLabel), typeof(ZenvoNix.CoolLabelRenderer))]
namespace ZenvoNix
{
    public class CoolLabelRenderer : LabelRenderer
    {
		/// <summary>
		/// Loaded once, when the renderer class is first used.
		/// </summary>
		private static Typeface font = Typeface.CreateFromAsset (Forms.Context.Assets, "fonts/Marker Felt.ttf");

        public CoolLabelRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
			UpdateStyle ();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
			// Reapplied after each property change, following the base handler, so the font stays
			// set.
			UpdateStyle ();
        }

        private void UpdateStyle()
        {
			Control.Typeface = font;
        }

    }
}
