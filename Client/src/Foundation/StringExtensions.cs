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

		/// <summary>
		/// A binding name that is already an NSString stays itself.
		/// </summary>
		public static NSString ToNSString(this NSString value)
		{
			return value;
		}

		/// <summary>
		/// A hash of the text that is the same in every run and process (32-bit FNV-1a over its UTF-8 bytes).
		/// </summary>
		public static uint GetStableHash(this string value)
		{
			var hash = 2166136261u;
			foreach (var b in System.Text.Encoding.UTF8.GetBytes(value))
			{
				hash = (hash ^ b) * 16777619u;
			}

			return hash;
		}
	}
}
