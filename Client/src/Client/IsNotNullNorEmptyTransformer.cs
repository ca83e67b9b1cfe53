/*
 * Binding transformer that yields a boolean NSNumber, true only for a non-empty NSString.
 */
using Foundation;

namespace Client
{
	[Register("IsNotNullNorEmptyTransformer")]
	public class IsNotNullNorEmptyTransformer : NSValueTransformer
	{
		#region Constructors
		public IsNotNullNorEmptyTransformer()
		{
			
		}
		#endregion
		#region Methods

		public override NSObject TransformedValue(NSObject value)
		{
			// A null or non-string value fails this test and yields false rather than throwing.
			if (!(value is NSString nsString))
			{
				return new NSNumber(false);
			}
			
			return new NSNumber(!string.IsNullOrEmpty(nsString.ToString()));
		}
		#endregion
	}
}
