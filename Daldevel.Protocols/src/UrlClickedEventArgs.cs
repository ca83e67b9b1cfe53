using System;

namespace Daldevel.Protocols
{
	/// <summary>
	/// Url is required, so it must be set when the args are created.
	/// </summary>
	public sealed class UrlClickedEventArgs : EventArgs
	{
		/// <summary>
		/// the url
		/// </summary>
		public required string Url { get; init; }
	}
}
