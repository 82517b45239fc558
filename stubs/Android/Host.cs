// The host that plays the Android device for the program: a UI thread with a
// SynchronizationContext, the MainLauncher start, the app's modal navigation, the renderers of the
// elements shown, and a screen printed as text that takes taps typed on stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidStandIn
{
	/// <summary>
	/// The UI thread: runs what is posted to it, one item at a time.
	/// </summary>
	public class UiLoop : SynchronizationContext
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		int pending;
		public Thread Thread { get; private set; }
		public long LastWork { get; private set; } = Environment.TickCount64;
		public bool IsIdle { get { return Volatile.Read(ref pending) == 0; } }

		public UiLoop()
		{
			Thread = new Thread(Run) { IsBackground = true, Name = "UI" };
			Thread.Start();
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			Interlocked.Increment(ref pending);
			try
			{
				queue.Add(() => d(state));
			}
			catch (InvalidOperationException)
			{
				Interlocked.Decrement(ref pending);
			}
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread == Thread)
			{
				d(state);
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(_ =>
				{
					try
					{
						d(state);
					}
					catch (Exception e)
					{
						error = e;
					}
					done.Set();
				}, null);
				done.Wait();
			}
			if (error != null)
				throw error;
		}

		public override SynchronizationContext CreateCopy()
		{
			return this;
		}

		public void Stop()
		{
			queue.CompleteAdding();
		}

		void Run()
		{
			SetSynchronizationContext(this);
			foreach (var work in queue.GetConsumingEnumerable())
			{
				try
				{
					work();
					if (queue.Count == 0)
						Host.Render();
				}
				catch (Exception e)
				{
					Host.Report(e);
				}
				LastWork = Environment.TickCount64;
				Interlocked.Decrement(ref pending);
			}
		}
	}

	/// <summary>
	/// The app's modal navigation, as Android's platform keeps it.
	/// </summary>
	class ModalNavigation : INavigation
	{
		public readonly List<Page> Modals = new List<Page>();

		public IReadOnlyList<Page> ModalStack { get { return Modals; } }
		public IReadOnlyList<Page> NavigationStack { get { return new Page[0]; } }

		public Task PushModalAsync(Page page)
		{
			return PushModalAsync(page, true);
		}

		public Task PushModalAsync(Page page, bool animated)
		{
			Host.Disappear(Host.TopPage);
			Modals.Add(page);
			((NavigationProxy)page.Navigation).Inner = this;
			Host.Show(page);
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync()
		{
			return PopModalAsync(true);
		}

		public Task<Page> PopModalAsync(bool animated)
		{
			if (Modals.Count == 0)
				return Task.FromResult<Page>(null);
			var page = Modals[Modals.Count - 1];
			Modals.RemoveAt(Modals.Count - 1);
			Host.Disappear(page);
			Host.Appear(Host.TopPage);
			return Task.FromResult(page);
		}

		public void InsertPageBefore(Page page, Page before)
		{
			throw new NotSupportedException();
		}

		public Task<Page> PopAsync()
		{
			throw new NotSupportedException();
		}

		public Task<Page> PopAsync(bool animated)
		{
			throw new NotSupportedException();
		}

		public Task PopToRootAsync()
		{
			throw new NotSupportedException();
		}

		public Task PopToRootAsync(bool animated)
		{
			throw new NotSupportedException();
		}

		public Task PushAsync(Page page)
		{
			throw new NotSupportedException();
		}

		public Task PushAsync(Page page, bool animated)
		{
			throw new NotSupportedException();
		}

		public void RemovePage(Page page)
		{
			throw new NotSupportedException();
		}
	}

	public static class Host
	{
		public static double ScreenWidth = 360;
		public static double ScreenHeight = 640;
		public const double Density = 3;

		public static UiLoop Loop { get; private set; }
		public static Application Application { get; private set; }

		static ModalNavigation navigation;
		static ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers;
		static ConditionalWeakTable<IVisualElementRenderer, global::Android.Graphics.Canvas> canvases;
		static readonly object printLock = new object();

		public static void Print(string text)
		{
			lock (printLock)
				Console.WriteLine(text);
		}

		public static void Report(Exception e)
		{
			Console.Error.WriteLine("[error] " + e);
		}

		/// <summary>
		/// Starts the app as Android does: the activity marked MainLauncher, on a new UI thread.
		/// </summary>
		public static void Start(Assembly app)
		{
			// Work the app hands to the pool, and its timers, start at once, as on a phone.
			ThreadPool.SetMinThreads(16, 16);
			Loop?.Stop();
			Loop = new UiLoop();
			Application = null;
			navigation = new ModalNavigation();
			renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
			canvases = new ConditionalWeakTable<IVisualElementRenderer, global::Android.Graphics.Canvas>();
			ScreenWidth = 360;
			ScreenHeight = 640;
			StartActivity(app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
		}

		public static void StartActivity(Type activity)
		{
			Loop.Post(_ =>
			{
				((Activity)Activator.CreateInstance(activity)).Create();
			}, null);
		}

		internal static void Load(Application app)
		{
			Application = app;
			var main = app.MainPage;
			((NavigationProxy)main.Navigation).Inner = navigation;
			var flyout = main as FlyoutPage;
			if (flyout != null)
			{
				flyout.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName == "Detail")
						Loop.Post(_ => Show(flyout.Detail), null);
				};
			}
			Show(main);
		}

		/// <summary>
		/// The page on top: the last modal page, else the main page.
		/// </summary>
		public static Page TopPage
		{
			get { return navigation.Modals.Count > 0 ? navigation.Modals.Last() : Application?.MainPage; }
		}

		/// <summary>
		/// What the screen shows: the top modal page, else the menu while it is presented, else
		/// the game.
		/// </summary>
		public static Page Screen
		{
			get
			{
				var top = TopPage;
				var flyout = top as FlyoutPage;
				if (flyout != null)
					return flyout.IsPresented ? flyout.Flyout : flyout.Detail;
				return top;
			}
		}

		internal static void Show(Page page)
		{
			Enable(Tree(page));
			LayOut(page);
			Appear(page);
			Render();
		}

		static void LayOut(Page page)
		{
			var bounds = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
			var flyout = page as FlyoutPage;
			if (flyout != null)
			{
				((IFlyoutPageController)flyout).FlyoutBounds = new Rectangle(0, 0, ScreenWidth * 0.8, ScreenHeight);
				((IFlyoutPageController)flyout).DetailBounds = bounds;
			}
			page.Layout(bounds);
		}

		internal static void Appear(Page page)
		{
			if (page == null)
				return;
			page.SendAppearing();
			var flyout = page as FlyoutPage;
			if (flyout != null)
			{
				Appear(flyout.Flyout);
				Appear(flyout.Detail);
			}
		}

		internal static void Disappear(Page page)
		{
			if (page == null)
				return;
			page.SendDisappearing();
			var flyout = page as FlyoutPage;
			if (flyout != null)
			{
				Disappear(flyout.Flyout);
				Disappear(flyout.Detail);
			}
		}

		/// <summary>
		/// A size change, as when the device turns.
		/// </summary>
		public static void Rotate()
		{
			Loop.Send(_ =>
			{
				var width = ScreenWidth;
				ScreenWidth = ScreenHeight;
				ScreenHeight = width;
				LayOut(Application.MainPage);
				foreach (var page in navigation.Modals)
					LayOut(page);
			}, null);
		}

		static IEnumerable<Element> Children(Element element)
		{
			return ((IElementController)element).LogicalChildren;
		}

		static IEnumerable<Element> Tree(Element element)
		{
			yield return element;
			foreach (var child in Children(element))
				foreach (var e in Tree(child))
					yield return e;
		}

		/// <summary>
		/// Creates and attaches the renderer of each shown element whose type has one, and draws
		/// those that were invalidated.
		/// </summary>
		internal static void Render()
		{
			if (Application?.MainPage == null)
				return;
			var pages = new List<Page> { Application.MainPage };
			pages.AddRange(navigation.Modals);
			var elements = pages.SelectMany(Tree).ToList();
			Enable(elements);
			foreach (var element in elements.OfType<VisualElement>())
			{
				IVisualElementRenderer renderer;
				if (!renderers.TryGetValue(element, out renderer))
				{
					var type = Registrar.Registered.GetHandlerType(element.GetType());
					if (type == null)
						continue;
					renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
					renderers.Add(element, renderer);
					renderer.SetElement(element);
					((global::Android.Views.View)renderer).Attach();
				}
				var view = (global::Android.Views.View)renderer;
				if (view.IsDirty && element.Width > 0)
				{
					view.IsDirty = false;
					var canvas = new global::Android.Graphics.Canvas();
					view.Draw(canvas);
					canvases.AddOrUpdate(renderer, canvas);
				}
			}
		}

		// Each element that Android has made a view for takes part in layout; the layouts that
		// hold new ones lay out again.
		static void Enable(IEnumerable<Element> elements)
		{
			var fresh = elements.OfType<IVisualElementController>().Where(e => !e.IsPlatformEnabled).ToList();
			foreach (var e in fresh)
				e.IsPlatformEnabled = true;
			foreach (var layout in fresh.Select(e => ((Element)e).Parent).OfType<Layout>().Distinct().ToList())
				layout.ForceLayout();
		}

		public static IVisualElementRenderer RendererOf(VisualElement element)
		{
			IVisualElementRenderer renderer;
			return renderers.TryGetValue(element, out renderer) ? renderer : null;
		}

		/// <summary>
		/// The canvas on which the element's renderer was last drawn.
		/// </summary>
		public static global::Android.Graphics.Canvas CanvasOf(VisualElement element)
		{
			global::Android.Graphics.Canvas canvas = null;
			var renderer = RendererOf(element);
			if (renderer != null)
				canvases.TryGetValue(renderer, out canvas);
			return canvas;
		}

		internal static volatile bool Animating;

		/// <summary>
		/// Waits until the UI thread has had nothing to do for a while, or, after a second, until
		/// no animation runs (a page may poll the UI thread while it waits for a notice).
		/// </summary>
		public static void WaitIdle(int quietMs = 300, int maxMs = 8000)
		{
			var start = Environment.TickCount64;
			while (Environment.TickCount64 - start < maxMs)
			{
				Thread.Sleep(20);
				var quiet = Environment.TickCount64 - Loop.LastWork;
				if (Application != null && Loop.IsIdle && (quiet >= quietMs || (Environment.TickCount64 - start >= 1000 && !Animating && quiet >= 150)))
					return;
			}
		}

		static bool Shown(Element element)
		{
			for (var e = element as VisualElement; e != null; e = e.Parent as VisualElement)
				if (!e.IsVisible || e.Opacity == 0)
					return false;
			return true;
		}

		static bool Tappable(Element element)
		{
			for (var e = element as VisualElement; e != null; e = e.Parent as VisualElement)
				if (!e.IsVisible || e.InputTransparent)
					return false;
			return true;
		}

		// An element's name: its x:Name, else its named ancestor with the index of the child below
		// that ancestor which holds it.
		static string NameOf(Element element)
		{
			if (!string.IsNullOrEmpty(element.StyleId))
				return element.StyleId;
			Element child = element;
			for (var e = element.Parent; e != null && !(e is Page); child = e, e = e.Parent)
				if (!string.IsNullOrEmpty(e.StyleId))
					return e.StyleId + " " + Children(e).ToList().IndexOf(child);
			return null;
		}

		/// <summary>
		/// The current screen as text: its label texts, and which named views show a picture.
		/// </summary>
		public static string ScreenText()
		{
			string text = null;
			Loop.Send(_ =>
			{
				var screen = Screen;
				var lines = new List<string> { "== " + screen.GetType().Name + " ==" };
				foreach (var element in Tree(screen).Where(Shown))
				{
					var name = NameOf(element);
					if (element is Label && !string.IsNullOrWhiteSpace(((Label)element).Text))
						lines.Add((name != null ? name + ": " : "") + ((Label)element).Text.Replace("\n", " / "));
					else if (element is Image && name != null)
						lines.Add(name + ": " + (((Image)element).Source != null ? "picture" : "empty"));
					else if (element is ProgressBar)
						lines.Add((name != null ? name + ": " : "") + "progress " + ((ProgressBar)element).Progress.ToString("0.00"));
				}
				text = string.Join(Environment.NewLine, lines);
			}, null);
			return text;
		}

		/// <summary>
		/// A tap on the named view, or on its child at index: the touch goes to the view's
		/// renderer, and the view's tap recognizers fire (those of the first view inside it that
		/// has one, where it has none).
		/// </summary>
		public static bool Tap(string name, int index = -1)
		{
			bool tapped = false;
			Loop.Send(_ =>
			{
				var element = Tree(Screen).FirstOrDefault(e => e.StyleId == name);
				if (element != null && index >= 0)
					element = Children(element).ElementAtOrDefault(index);
				if (element == null || !Tappable(element))
					return;
				var renderer = RendererOf((VisualElement)element) as global::Android.Views.View;
				if (renderer != null)
				{
					renderer.OnTouchEvent(new global::Android.Views.MotionEvent(global::Android.Views.MotionEventActions.Down, renderer.Width / 2, renderer.Height / 2));
					renderer.OnTouchEvent(new global::Android.Views.MotionEvent(global::Android.Views.MotionEventActions.Up, renderer.Width / 2, renderer.Height / 2));
				}
				var target = Tree(element).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
				if (target == null)
					return;
				foreach (var recognizer in target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
					recognizer.SendTapped(target);
				tapped = true;
			}, null);
			return tapped;
		}

		/// <summary>
		/// The start command: runs the app, prints each screen, and reads "tap NAME [INDEX]" and
		/// "rotate" from input until it ends.
		/// </summary>
		public static void Run(Assembly app, TextReader input)
		{
			Start(app);
			WaitIdle(1000, 30000);
			Print(ScreenText());
			string line;
			while ((line = input.ReadLine()) != null)
			{
				var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				int index;
				if (words[0] == "tap" && words.Length > 1)
				{
					if (!Tap(words[1], words.Length > 2 && int.TryParse(words[2], out index) ? index : -1))
						Print("[nothing to tap there]");
				}
				else if (words[0] == "rotate")
					Rotate();
				else
				{
					Print("[commands: tap NAME [INDEX], rotate]");
					continue;
				}
				WaitIdle();
				Print(ScreenText());
			}
			WaitIdle();
			Loop.Stop();
		}
	}
}
