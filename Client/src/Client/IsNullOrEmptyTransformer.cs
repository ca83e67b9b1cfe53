/*
 * Binding transformer that yields a boolean NSNumber, true for an empty string or any non-string
 * value.
 */
using Foundation;

namespace Client
{
	[Register("IsNullOrEmptyTransformer")]
	public class IsNullOrEmptyTransformer : NSValueTransformer
	{
		#region Constructors
		public IsNullOrEmptyTransformer()
		{
			
		}
		#endregion
		#region Methods

		public override NSObject TransformedValue(NSObject value)
		{
			// A null or non-string value yields true, so every result is the reverse of
			// IsNotNullNorEmptyTransformer.
			if (!(value is NSString nsString))
			{
				return new NSNumber(true);
			}
			
			return new NSNumber(string.IsNullOrEmpty(nsString.ToString()));
		}
		#endregion
	}
}
