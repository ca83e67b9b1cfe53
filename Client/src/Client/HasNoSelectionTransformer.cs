/*
 * Value transformer that answers, as a boolean NSNumber, whether a selection given as an
 * NSIndexSet is empty.
 */
using Foundation;

namespace Client
{
    [Register("HasNoSelectionTransformer")]
    public class HasNoSelectionTransformer : NSValueTransformer
    {
        public HasNoSelectionTransformer()
        {
        }

        public override NSObject TransformedValue(NSObject value)
        {
            var indexSet = value as NSIndexSet;

            // Null or non-index-set input yields false, not true.
            if (indexSet == null)
            {
                return new NSNumber(false);
            }

            // An empty set gives true; a set holding one or more indexes gives false.
            return new NSNumber(indexSet.Count == 0);
        }
    }
}
