/*
 * Label subclass adding no behaviour; the puzzle's word pieces use it.
 */
using Xamarin.Forms;

namespace ZenvoNix
{
	public class CoolLabel : Label
	{
		public CoolLabel()
		{
		}
	}
}
