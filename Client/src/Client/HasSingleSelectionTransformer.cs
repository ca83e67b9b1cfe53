using Foundation;

namespace Client
{
	/// <summary>
	/// True when exactly one item is selected: the value is a controller's selection indexes or its
	/// selected objects.
	/// </summary>
	[Register("HasSingleSelectionTransformer")]
	public class HasSingleSelectionTransformer : NSValueTransformer
	{
		public override NSObject TransformedValue(NSObject value)
		{
			switch (value)
			{
				case NSIndexSet indexSet:
					return new NSNumber(indexSet.Count == 1);
				case NSArray array:
					return new NSNumber(array.Count == 1);
				default:
					return new NSNumber(false);
			}
		}
	}
}
