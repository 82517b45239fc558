// Stand-in for the Xamarin.Forms Android platform: Forms.Init, the application activity and the
// renderer base classes that ZenvoNix.Android uses, on top of the real Xamarin.Forms core.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidStandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public enum AndroidTitleBarVisibility
	{
		Default,
		Never
	}

	public static class Forms
	{
		public static global::Android.Content.Context Context { get; private set; }

		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new PlatformServices();
			Device.Info = new ScreenInfo();
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			// The idiom is always Phone here; Xamarin.Forms on Android chooses Tablet on large
			// screens.
			Device.SetIdiom(TargetIdiom.Phone);
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}

		/// <summary>
		/// Empty body: the title bar is left as it is, unlike Xamarin.Forms, which hides it when
		/// Never is passed.
		/// </summary>
		public static void SetTitleBarVisibility(AndroidTitleBarVisibility visibility)
		{
		}
	}

	public class FormsApplicationActivity : global::Android.App.Activity
	{
		protected void LoadApplication(Application application)
		{
			Host.Load(application);
		}
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public TElement OldElement { get; private set; }
		public TElement NewElement { get; private set; }

		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}
	}

	public interface IVisualElementRenderer
	{
		VisualElement Element { get; }

		void SetElement(VisualElement element);
	}

	public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
	{
		public TElement Element { get; private set; }

		VisualElement IVisualElementRenderer.Element { get { return Element; } }

		public override int Width { get { return (int)(Element.Width * Host.Density); } }
		public override int Height { get { return (int)(Element.Height * Host.Density); } }

		public void SetElement(VisualElement element)
		{
			var old = Element;
			if (old != null)
				old.PropertyChanged -= OnElementPropertyChanged;
			Element = (TElement)element;
			context = Forms.Context;
			Element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
		{
			UpdateBackgroundColor();
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
				UpdateBackgroundColor();
		}

		protected virtual void UpdateBackgroundColor()
		{
			var c = Element.BackgroundColor;
			if (!c.IsDefault)
				SetBackgroundColor(new global::Android.Graphics.Color((int)(c.R * 255), (int)(c.G * 255), (int)(c.B * 255), (int)(c.A * 255)));
		}
	}

	public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
	{
		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
		}
	}

	public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			if (Control == null)
				SetNativeControl(new global::Android.Widget.TextView());
			Control.Text = Element.Text;
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == Label.TextProperty.PropertyName)
				Control.Text = Element.Text;
		}
	}

	public class PageRenderer : VisualElementRenderer<Page>
	{
	}

	class ScreenInfo : DeviceInfo
	{
		public override Size PixelScreenSize { get { return new Size(Host.ScreenWidth * Host.Density, Host.ScreenHeight * Host.Density); } }
		public override Size ScaledScreenSize { get { return new Size(Host.ScreenWidth, Host.ScreenHeight); } }
		public override double ScalingFactor { get { return Host.Density; } }
	}

	class SystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			return new ResourceDictionary();
		}
	}

	/// <summary>
	/// Moves the Forms animations on, one frame each 16 ms, on the UI thread.
	/// </summary>
	class FrameTicker : Ticker
	{
		Timer timer;

		protected override void EnableTimer()
		{
			if (timer == null)
				timer = new Timer(_ => Host.Loop.Post(__ => SendSignals(), null), null, 16, 16);
			Host.Animating = true;
		}

		protected override void DisableTimer()
		{
			timer?.Dispose();
			timer = null;
			Host.Animating = false;
		}
	}

	class PlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired { get { return Thread.CurrentThread != Host.Loop.Thread; } }

		public string RuntimePlatform { get { return Device.Android; } }

		/// <summary>
		/// Always Light, unlike Xamarin.Forms, which follows the device's dark mode setting.
		/// </summary>
		public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }

		public void BeginInvokeOnMainThread(Action action)
		{
			Host.Loop.Post(_ => action(), null);
		}

		public Ticker CreateTicker()
		{
			return new FrameTicker();
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public string GetHash(string input)
		{
			return GetMD5Hash(input);
		}

		public string GetMD5Hash(string input)
		{
			using (var md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
		}

		// Android's sizes in scaled pixels.
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				default: return 14;
			}
		}

		public Color GetNamedColor(string name)
		{
			return Color.Default;
		}

		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			// Always fails; Xamarin.Forms downloads the stream over HTTP.
			return Task.FromException<Stream>(new NotSupportedException("no network on this device"));
		}

		public IIsolatedStorageFile GetUserStoreForApplication()
		{
			throw new NotSupportedException();
		}

		public void OpenUriAction(Uri uri)
		{
			// Only prints the address; Xamarin.Forms opens it in another app through an intent.
			Host.Print("[open " + uri + "]");
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => Host.Loop.Post(__ =>
			{
				if (!callback())
					timer.Dispose();
			}, null), null, interval, interval);
		}

		public void QuitApplication()
		{
		}

		// Text takes about half its font size a letter; a picture is a square.
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			// Sizes are estimated here rather than measured by a native view: a Label "Hi" at size
			// 14 is 2 × 14 × 0.55 = 15.4 wide and 14 × 1.3 = 18.2 high, and a text wider than the
			// constraint gains one line for each whole constraint width it spans. An Image with a
			// source is 100 by 100, a ProgressBar is 100 by 10, and anything else is zero.
			var label = view as Label;
			if (label != null)
			{
				double size = label.FontSize > 0 ? label.FontSize : 14;
				double width = (label.Text ?? "").Length * size * 0.55;
				int lines = Math.Max(1, (label.Text ?? "").Split('\n').Length);
				if (!double.IsInfinity(widthConstraint) && width > widthConstraint)
				{
					lines += (int)(width / widthConstraint);
					width = widthConstraint;
				}
				return new SizeRequest(new Size(width, lines * size * 1.3));
			}
			if (view is Image)
				return new SizeRequest(((Image)view).Source != null ? new Size(100, 100) : new Size(0, 0));
			if (view is ProgressBar)
				return new SizeRequest(new Size(100, 10));
			return new SizeRequest(new Size(0, 0));
		}
	}
}
