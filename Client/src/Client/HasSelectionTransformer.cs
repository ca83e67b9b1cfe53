/*
 * Turns a bound value into a boolean NSNumber, registered under this name so Cocoa bindings can
 * refer to it.
 */
using Foundation;

namespace Client
{
	[Register("HasSelectionTransformer")]
	public class HasSelectionTransformer : NSValueTransformer
	{
		#region Constructors
		public HasSelectionTransformer()
		{

		}
		#endregion
		#region Methods

		public override NSObject TransformedValue(NSObject value)
		{
			// Null or any non-index-set value counts as no selection and yields false.
			if (!(value is NSIndexSet indexSet))
			{
				return new NSNumber(false);
			}

			return new NSNumber((indexSet.Count > 0));
		}
		#endregion
	}
}
