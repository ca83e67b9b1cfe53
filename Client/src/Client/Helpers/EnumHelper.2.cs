/*
 * Iterates enum values or supplied lists, skips excluded values and pairs each remaining value
 * with display text. The text comes from the caller's override dictionary when it holds the value,
 * otherwise from LocalizationManager.GetEnumText. When that result is null or empty,
 * value.ToString() is used instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Helpers
{
    public static class EnumHelper
	{
		/// <summary>
		/// Values arrive in the order given by Enum.GetValues, and excluded values are matched with
		/// default equality.
		/// </summary>
		public static void EachValue<T>(Action<T> callback, T[] excluded = null)
		{
			foreach (var value in Enum.GetValues(typeof(T)).Cast<T>())
			{
				if (excluded == null || !excluded.Contains(value))
					callback(value);
			}
		}

		public static void EachLocalizedValue<T>(Action<T, string> callback, T[] excluded = null, Dictionary<T, string> overridenStrings = null)
		{
			foreach (var value in Enum.GetValues(typeof(T)).Cast<T>())
			{
				if (excluded == null || !excluded.Contains(value))
				{

					if (overridenStrings == null || !overridenStrings.TryGetValue(value, out string translation))
					{
						translation = LocalizationManager.GetEnumText(value);
					}

					if (string.IsNullOrEmpty(translation))
					{
						translation = value.ToString();
					}

					callback(value, translation);
				}
			}
		}

		/// <summary>
		/// No exclusion or localization is applied; values are passed on in the order the sequence
		/// yields them.
		/// </summary>
		public static void EachValuesFromList<T>(IEnumerable<T> values, Action<T> callback)
		{
			foreach (var value in values)
			{
				callback(value);
			}
		}

		public static void EachLocalizedValuesFromList<T>(IEnumerable<T> values, Action<T, string> callback, T[] excludedValues = null, Dictionary<T, string> overridenStrings = null)
		{
			foreach (var value in values)
			{
				if (excludedValues == null || !excludedValues.Contains(value))
				{
					if (overridenStrings == null || !overridenStrings.TryGetValue(value, out string translation))
					{
						translation = LocalizationManager.GetEnumText(value);
					}

					if (string.IsNullOrEmpty(translation))
					{
						translation = value.ToString();
					}

					callback(value, translation);
				}
			}
		}

		/// <summary>
		/// Positions follow enum order with the exclusions left out, so an index need not equal the
		/// underlying value. For example, with A=0, B=1, C=2 and B excluded, the result is [text of
		/// A, text of C], and C sits at index 1.
		/// </summary>
		public static string[] GetEnumStringArray<T>(T[] excluded = null, Dictionary<T, string> overridenStrings = null)
		{
			List<string> enumStringsList = new List<string>();

			foreach (var value in Enum.GetValues(typeof(T)).Cast<T>())
			{
				if (excluded == null || !excluded.Contains(value))
				{

					if (overridenStrings == null || !overridenStrings.TryGetValue(value, out string translation))
					{
						translation = LocalizationManager.GetEnumText(value);
					}

					if (string.IsNullOrEmpty(translation))
					{
						translation = value.ToString();
					}

					enumStringsList.Add(translation);
				}
			}

			return enumStringsList.ToArray();
		}
	}
}
