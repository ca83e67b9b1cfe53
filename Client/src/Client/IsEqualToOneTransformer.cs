/*
 * Turns an NSNumber into true only when its Int32 value is 1; anything else, including null,
 * becomes false.
 */
using Foundation;

namespace Client
{
	[Register("IsEqualToOneTransformer")]
	public class IsEqualToOneTransformer : NSValueTransformer
	{
		public IsEqualToOneTransformer()
		{
		}

		public override NSObject TransformedValue(NSObject value)
		{
			var number = value as NSNumber;
			if (number != null)
			{
				return new NSNumber(number.Int32Value == 1);
			}

			return new NSNumber(false);
		}
	}
}
