// Stand-in for Mono.Android: the Android and Java types that ZenvoNix.Android uses. Activities,
// views and the canvas are plain objects that the host (Host.cs) drives as a device would.
using System;
using System.Collections.Generic;
using System.IO;
using AndroidStandIn;

namespace Java.Lang
{
	public class Object
	{
	}

	public class Exception : System.Exception
	{
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.All)]
	public class PreserveAttribute : Attribute
	{
		public bool AllMembers;
	}
}

namespace Android.Renderscripts
{
	// MainActivity imports this namespace and uses none of it.
	internal class RenderScript
	{
	}
}

namespace Android.OS
{
	public class Bundle
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public void PutString(string key, string value)
		{
			values[key] = value;
		}

		public string GetString(string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : null;
		}

		public ICollection<string> KeySet()
		{
			return values.Keys;
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		ScreenSize = 1024
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		SensorPortrait = 7
	}
}

namespace Android.Content.Res
{
	/// <summary>
	/// The app's Assets folder, copied beside the program.
	/// </summary>
	public class AssetManager
	{
		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
		}
	}

	public class DisplayMetrics
	{
		public int WidthPixels;
		public int HeightPixels;
		public float Density;
	}

	public class Resources
	{
		public DisplayMetrics DisplayMetrics
		{
			// Values come from Host's screen size, taken as scaled units, times its fixed density
			// of 3, so 360 by 640 gives 1080 by 1920; Android reads the real display.
			get { return new DisplayMetrics { WidthPixels = (int)(Host.ScreenWidth * Host.Density), HeightPixels = (int)(Host.ScreenHeight * Host.Density), Density = (float)Host.Density }; }
		}
	}
}

namespace Android.Content
{
	public class Context
	{
		public Res.AssetManager Assets { get; } = new Res.AssetManager();

		public Res.Resources Resources { get; } = new Res.Resources();

		public virtual void StartActivity(Intent intent)
		{
			Host.StartActivity(intent.Component);
		}
	}

	public class Intent
	{
		public Type Component { get; private set; }

		public Intent(Context context, Type type)
		{
			Component = type;
		}
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label;
		public bool MainLauncher;
		public bool NoHistory;
		public string Theme;
		public Content.PM.ConfigChanges ConfigurationChanges;
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	public class Activity : Content.Context
	{
		/// <summary>
		/// Setting this has no effect on the stub's screen, which turns only through Host.Rotate;
		/// on Android it changes the activity's orientation.
		/// </summary>
		public Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Content.PM.ScreenOrientation.Unspecified;

		protected virtual void OnCreate(OS.Bundle savedInstanceState)
		{
		}

		internal void Create()
		{
			OnCreate(null);
		}

		/// <summary>
		/// Only prints the activity name and layout id; Android inflates the layout and shows it.
		/// </summary>
		public void SetContentView(int layoutResId)
		{
			Host.Print("[" + GetType().Name + ": layout 0x" + layoutResId.ToString("x") + "]");
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Content.Intent data)
		{
		}
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		public byte A, R, G, B;

		public Color(int r, int g, int b, int a)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			A = (byte)a;
		}

		public static Color Transparent { get { return new Color(0, 0, 0, 0); } }

		public override string ToString()
		{
			return string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", A, R, G, B);
		}
	}

	public class Paint
	{
		public Color Color;
		public float StrokeWidth;
	}

	public class Typeface
	{
		public string Source { get; private set; }

		/// <summary>
		/// Fails, as Android does, when the asset cannot be read.
		/// </summary>
		public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path)
		{
			using (var stream = mgr.Open(path))
			{
				// Only an empty asset is rejected here, so any other bytes make a Typeface;
				// Android also fails when the file is not a font.
				if (stream.Length == 0)
					throw new InvalidOperationException("native typeface cannot be made");
			}
			return new Typeface { Source = path };
		}
	}

	/// <summary>
	/// A canvas that keeps what is painted on it, in painting order.
	/// </summary>
	public class Canvas
	{
		public class Stroke
		{
			public string Kind;
			public float X1, Y1, X2, Y2;
			public Paint Paint;
		}

		public List<Stroke> Strokes { get; } = new List<Stroke>();

		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
		{
			Strokes.Add(new Stroke { Kind = "line", X1 = startX, Y1 = startY, X2 = stopX, Y2 = stopY, Paint = paint });
		}

		public void DrawRect(float left, float top, float right, float bottom, Paint paint)
		{
			Strokes.Add(new Stroke { Kind = "rect", X1 = left, Y1 = top, X2 = right, Y2 = bottom, Paint = paint });
		}
	}
}

namespace Android.Views
{
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3
	}

	public class MotionEvent
	{
		readonly float x, y;

		public MotionEventActions Action { get; private set; }

		public MotionEvent(MotionEventActions action, float inX, float inY)
		{
			Action = action;
			x = inX;
			y = inY;
		}

		public float GetX()
		{
			return x;
		}

		public float GetY()
		{
			return y;
		}
	}

	public class View
	{
		internal bool IsDirty;
		internal Content.Context context;

		public Content.Context Context { get { return context; } }

		public virtual int Width { get; internal set; }
		public virtual int Height { get; internal set; }

		public Graphics.Color Background { get; private set; }

		public void SetBackgroundColor(Graphics.Color color)
		{
			Background = color;
		}

		public void Invalidate()
		{
			IsDirty = true;
		}

		public virtual void Draw(Graphics.Canvas canvas)
		{
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			return false;
		}

		protected virtual void OnAttachedToWindow()
		{
		}

		internal void Attach()
		{
			OnAttachedToWindow();
		}
	}

	public class ViewGroup : View
	{
	}
}

namespace Android.Widget
{
	public class TextView : Views.View
	{
		public string Text { get; set; }

		public Graphics.Typeface Typeface { get; set; }
	}
}
