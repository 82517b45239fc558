/*
 * Bridges an NControlView to an Android view. The renderer subscribes to the element's
 * OnInvalidate event to schedule native redraws. It paints the element's background color itself,
 * then lets the element draw through an NGraphics canvas wrapper. Touches are forwarded to the
 * element, scaled into Forms units. The native background is kept transparent and the base
 * background handling is turned off, so the color comes only from Draw.
 */
using System;
using System.ComponentModel;
using Android.Runtime;
using Android.Views;
using ZenvoNix;
using NControl.Droid;
using NGraphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = NGraphics.Color;
using Rect = NGraphics.Rect;

[assembly: ExportRenderer(typeof(NControlView), typeof(NControlViewRenderer))]
namespace NControl.Droid
{
    [Preserve(AllMembers = true)]
    public class NControlViewRenderer : VisualElementRenderer<NControlView>
    {
        public NControlViewRenderer()
        {
        }

        /// <summary>
        /// Has no body; MainActivity calls it before Forms.Init.
        /// </summary>
        public static void Init() { }

        protected override void OnElementChanged(ElementChangedEventArgs<NControlView> e)
        {
            base.OnElementChanged(e);

            // Unsubscribing from the old element stops its invalidations from redrawing this
            // renderer once it has moved to another element.
            if (e.OldElement != null)
                e.OldElement.OnInvalidate -= HandleInvalidate;

            if (e.NewElement != null)
                e.NewElement.OnInvalidate += HandleInvalidate;

            SetBackgroundColor(Android.Graphics.Color.Transparent);
            // Forces a first paint for the new element.
            Invalidate();
        }

        /// <summary>
        /// Left empty so the base renderer never sets a native background over the transparent one.
        /// </summary>
        protected override void UpdateBackgroundColor()
        {}

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The base background update is disabled, so a color change has to trigger a repaint
            // through the element instead.
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                 Element.Invalidate();
        }


        public override void Draw(Android.Graphics.Canvas canvas)
        {
            // With no element there is nothing to paint, so only the base view draws.
            if (Element == null)
            {
                base.Draw(canvas);
                return;
            }
            var context = new CanvasCanvas(canvas);
            var rect = new Rect(0, 0, Width, Height);

            // The background fill comes first so the element's drawing lands on top of it; the
            // Forms color channels are passed straight to NGraphics.
            context.FillRectangle(rect,
            new Color(Element.BackgroundColor.R, Element.BackgroundColor.G,
                Element.BackgroundColor.B, Element.BackgroundColor.A));
            
            Element.Draw(context, rect);

            base.Draw(canvas);
        }

        public override bool OnTouchEvent(MotionEvent e)
        { 
            // Converts native pixels to Forms units. For example, an element 360 wide in a 1080 px
            // view gives 1/3, so a touch at x=540 becomes 180. Without an element nothing is scaled.
            var ScaleFactor = (Element?.Width ?? 0) / Width;
            var points = new[] { new NGraphics.Point(e.GetX () * ScaleFactor, e.GetY ()  * ScaleFactor) };
			bool result = false;

            // Only these four actions reach the element; any other action, and any action without
            // an element, returns false.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    if (Element != null)
					result = Element.TouchesBegan (points);
                    break;
                case MotionEventActions.Move:
                    if (Element != null)
					result = Element.TouchesMoved (points);
                    break;
                case MotionEventActions.Up:
                    if (Element != null)
					 result = Element.TouchesEnded(points);
                    break;
                case MotionEventActions.Cancel:
                    if (Element != null)
					result = Element.TouchesCancelled (points);
                    break;
            }

            return result;
        }

        void HandleInvalidate(object sender, EventArgs args)
        {
            Invalidate();
        }

        /// <summary>
        /// Returns raw pixel dimensions, not Forms units.
        /// </summary>
        protected Xamarin.Forms.Size GetScreenSize()
        {
            var metrics = Forms.Context.Resources.DisplayMetrics;
            return new Xamarin.Forms.Size(metrics.WidthPixels, metrics.HeightPixels);

        }
    }
}
