/*
 * Builds lists of EnumValue entries for an enum type. Each entry is labelled with a localized
 * string found under the key "TypeName_MemberName", unless a caller-supplied label overrides it.
 * Every overload funnels into the predicate overload, which filters a cached or newly built list
 * before returning it.
 */
using Daldevel.RemoteDesktopManager.Localizations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client
{
    public class EnumHelper
    {
        private readonly Dictionary<Type, List<EnumValue>> _typeCache = new Dictionary<Type, List<EnumValue>>();

        /// <summary>
        /// This matches on label text, so First throws InvalidOperationException when no value has
        /// that text; with duplicate labels, the first in enum order wins.
        /// </summary>
        public T GetValue<T>(string text) where T : struct, IConvertible
        {
            return (T)GetValues<T>().First(taskState => taskState.Text == text).ValueObject;
        }

        public IEnumerable<EnumValue> GetValues<T>(Dictionary<T, string> labels = null) where T : struct, IConvertible
        {
            return GetValues<T>(Enumerable.Empty<T>(), labels);
        }

        public IEnumerable<EnumValue> GetValues<T>(IEnumerable<T> excluded, Dictionary<T, string> labels = null) where T : struct, IConvertible
        {
            // Excluded members are cast to int and compared against each EnumValue's Value.
            return GetValues<T>(taskState => excluded.Cast<int>().Contains(taskState.Value), labels);
        }

        /// <summary>
        /// return an enum value list, the text will be the value associated in Resx files, 
        /// Text will always follow the same pattern "EnumType_EnumTextValue"
        /// </summary>
        public IEnumerable<EnumValue> GetValues<T>(Predicate<EnumValue> excludedPredicate, Dictionary<T, string> labels = null) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            var type = typeof(T);

            List<EnumValue> list;
            // Only calls without custom labels read the per-type cache.
            if (labels == null && _typeCache.TryGetValue(type, out list))
            {
                return list.Except(list.Where(node => excludedPredicate(node))).ToList();
            }

            list = new List<EnumValue>();

            // Distinct drops aliased members that share one numeric value, so two names for 1 give
            // a single entry.
            foreach (var taskState in Enum.GetValues(type).Cast<T>().Distinct().ToArray())
            {
                var name = Enum.GetName(type, taskState);
                var key = type.Name + "_" + name.Replace("_", "_");
                string label;
                if (labels == null || !labels.TryGetValue(taskState, out label))
                {
                    label = _localizationSource.GetTranslationWithNull(key);
                }

                list.Add(new EnumValue(type, name, label));
            }
            // TryAdd keeps whichever list was cached first for this type.
            _typeCache.TryAdd(type, list);
            // Tolist to avoid returning iterator after type caching
            return list.Except(list.Where(node => excludedPredicate(node))).ToList();
        }

        private static readonly LocalizationSource _localizationSource = LocalizationSource.Default;
    }
}
