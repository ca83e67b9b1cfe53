namespace AppKit
{
	public static class NSColorExtensions
	{
		/// <summary>
		/// The colour as "#RRGGBB", the form the entries store colours in.
		/// </summary>
		public static string ToHexString(this NSColor color)
		{
			return $"#{Component(color.RedComponent):X2}{Component(color.GreenComponent):X2}{Component(color.BlueComponent):X2}";
		}

		private static int Component(nfloat value)
		{
			return (int)System.Math.Round(System.Math.Clamp((double)value, 0, 1) * 255);
		}
	}
}
