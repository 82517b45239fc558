// Android's build generates this class from Resources/; here it is committed.
namespace ZenvoNix.Android
{
	public partial class Resource
	{
		public partial class Layout
		{
			public const int Splash = 0x7f030000;
		}
	}
}
