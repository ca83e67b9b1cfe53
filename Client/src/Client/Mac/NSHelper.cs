using System;

namespace Client.Mac
{
	/// <summary>
	/// Names that AppKit resources are loaded by.
	/// </summary>
	public static class NSHelper
	{
		/// <summary>
		/// The nib of a controller embedding a view carries the view's name.
		/// </summary>
		public static string GetEmbeddedControllerName(Type viewType) => viewType.Name;
	}
}
