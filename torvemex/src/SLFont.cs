/*
 * Scales a size in proportion to App.ScreenWidth relative to 414 and truncates it; width 828 with
 * size 14 gives 28.
 */
namespace torvemex
{
	public class SLFont
	{
		public static int fontSizeCV(double size)
		{
			return (int)(App.ScreenWidth / 414.0 * size);
		}
	}
}
