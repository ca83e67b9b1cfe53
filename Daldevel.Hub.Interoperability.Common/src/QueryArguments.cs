/*
 * Turns query-argument objects into a URL query string by reading their public properties through
 * reflection. Derived argument classes only declare properties, and ToQueryString picks them up at
 * run time. It skips null and empty values, expands collections into repeated keys and escapes
 * each value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Query arguments base class
    /// </summary>
	[AngularModelGenerator]
    public class QueryArguments
    {
        /// <summary>
        /// Builds a query string from a <see cref="QueryArguments"/>
        /// </summary>
        /// <param name="args">The arguments</param>
        /// <returns>The query string</returns>
        public static string ToQueryString(QueryArguments args)
        {
            // A null argument set yields an empty string with no leading question mark.
            if (args == null)
            {
                return string.Empty;
            }

            var queryString = new List<KeyValuePair<string, string>>();
            // GetType returns the runtime type, so properties declared on derived classes are
            // included along with any on this base.
            PropertyInfo[] properties = args.GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                object value = property.GetValue(args, null);
                string key = property.Name;

                if (value != null)
                {
                    // Strings are tested first because a string is also an IEnumerable of chars
                    // and would otherwise be split into one pair per character.
                    if (!(value is string optionalString))
                    {
                        // Each non-empty element becomes its own pair under the same key, so
                        // EntryDefinitionKeys ["A","B"] gives
                        // EntryDefinitionKeys=A&EntryDefinitionKeys=B.
                        if (value is IEnumerable enumerable)
                        {
                            foreach (object o in enumerable)
                            {
                                if (o != null)
                                {
                                    string s = o.ToString();

                                    if (!string.IsNullOrEmpty(s))
                                    {
                                        queryString.Add(new KeyValuePair<string, string>(key, s));
                                    }
                                }
                            }

                            continue;
                        }

                        optionalString = value.ToString();
                    }

                    if (!string.IsNullOrEmpty(optionalString))
                    {
                        queryString.Add(new KeyValuePair<string, string>(key, optionalString));
                    }
                }
            }


            // Only values are escaped, not keys; if every property was null or empty, the result
            // is just "?".
            return "?" + string.Join("&", queryString.Select(a => a.Key + "=" + Uri.EscapeDataString(a.Value)));
        }

        /// <summary>
        /// Creates a query string suitable for use inside web API calls
        /// </summary>
        /// <returns></returns>
        public virtual string ToQueryString()
        {
            return ToQueryString(this);
        }
    }
}
