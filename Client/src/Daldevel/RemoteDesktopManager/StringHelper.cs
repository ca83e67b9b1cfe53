using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public static class StringHelper
	{
		/// <summary>
		/// One shared instance, created once per process.
		/// </summary>
		public static readonly NSString NSStringEmpty = new Foundation.NSString(string.Empty);

		public static readonly NSAttributedString NSAttributedStringEmpty = new Foundation.NSAttributedString(string.Empty);

		/// <summary>
		/// The Objective-C name of a property, as key-value observing announces its changes: the name itself.
		/// </summary>
		public static string ObjcSelector(string propertyName) => propertyName;
	}
}
