namespace Client
{
	public static class ColorWrapperExtensions
	{
		/// <summary>
		/// Sets the wrapped AppKit colour as the fill of the drawing that follows.
		/// </summary>
		public static void SetFill(this ColorWrapper color)
		{
			(color as NSColorWrapper)?.NativeColor.SetFill();
		}
	}
}
