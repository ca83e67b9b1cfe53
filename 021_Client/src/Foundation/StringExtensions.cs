namespace Foundation
{
	/// <summary>
	/// The managed string as an NSString; null stays null.
	/// </summary>
	public static class StringExtensions
	{
		public static NSString ToNSString(this string value)
		{
			return value == null ? null : new NSString(value);
		}
	}
}
