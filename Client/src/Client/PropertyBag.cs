/*
 * Serves string values to key-value coding. Keys with no exported property fall through to
 * ValueForUndefinedKey, which looks them up in a dictionary.
 */
using System;
using System.Collections.Generic;
using Foundation;

namespace Client
{
    public class PropertyBag : NSObject
    {
        private readonly Dictionary<string, string> bag;

        public PropertyBag()
        {
            this.bag = new Dictionary<string, string>();
        }

        public PropertyBag(Dictionary<String,String> bag)
        {
            // Keeps the caller's dictionary itself, so later changes to it show up in lookups.
            this.bag = bag;
        }

        public override NSObject ValueForUndefinedKey(NSString key)
        {
            var keyAsString = key?.ToString();
            // A missing key, a null key or a null stored value each yields an empty string.
            return (keyAsString is not null && this.bag.TryGetValue(keyAsString, out var value)) 
                ? new NSString(value ?? String.Empty)
                : NSString.Empty;
        }
    }
}
