using System;
using System.Collections.Generic;
using Foundation;

namespace Client
{
    /// <summary>
    /// Enum value lists built from a label dictionary.
    /// </summary>
    public static class EnumLabelsExtensions
    {
        /// <summary>The enum values the labels name (and only those), each shown with its label.</summary>
        public static NSArray GetEnumValues<T>(this Dictionary<T, String> labels) where T : struct, IConvertible
        {
            return UIHelper.GetEnumValuesIncluded(labels.Keys, labels);
        }
    }
}
