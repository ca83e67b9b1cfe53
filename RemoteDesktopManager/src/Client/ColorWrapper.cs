/*
 * Provides named colors and an ARGB factory, all built by UIService.GetColorFromRGBA from
 * components scaled to the 0–1 range; nothing is cached between reads.
 */
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
    public abstract class ColorWrapper
    {
		protected ColorWrapper()
        {
        }

		/// <summary>
		/// Divides each 0–255 component by 255f, so 255 gives 1.0 and 128 about 0.502; values
		/// outside 0–255 are not clamped here.
		/// </summary>
		public static ColorWrapper FromArgb(int alpha, int red, int blue, int green)
		{
			return UIService.GetColorFromRGBA(red / 255f, blue / 255f, green / 255f, alpha / 255f);
		}

		public static ColorWrapper Black
		{
			get { return UIService.GetColorFromRGBA(0, 0, 0, 1); }
		}

		public static ColorWrapper DarkGreen
		{
			get { return UIService.GetColorFromRGBA(0, (float)(100.0 / 255.0), 0, 1); }
		}

		public static ColorWrapper DodgerBlue
		{
			get { return UIService.GetColorFromRGBA((float)(30.0 / 255.0), (float)(144.0 / 255.0), 1f, 1f); }
		}

		public static ColorWrapper LimeGreen
		{
			get { return UIService.GetColorFromRGBA((float)(50.0 / 255.0), (float)(205.0 / 255.0), (float)(50.0 / 255.0), 1f); }
		}

		public static ColorWrapper Orange
		{
			// 0xA5 is 165, giving a green component of about 0.647.
			get { return UIService.GetColorFromRGBA(1f, (float)(0xA5) / 255.0f, 0, 1f); }
		}

		public static ColorWrapper Red
		{
			get { return UIService.GetColorFromRGBA(1f, 0, 0, 1f); }
		}

		public static ColorWrapper Transparent
		{
			// Alpha 0 makes the white channels invisible.
			get { return UIService.GetColorFromRGBA(1f, 1f, 1f, 0); }
		}
	}
}
