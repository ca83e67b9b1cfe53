using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Avalonia.Controls.Pdf.Converters;

/// <summary>
/// Converts multiple values to a formatted string using standard .NET custom string formatting.
/// First value: format string (e.g. "Page {0} of {1}")
/// Remaining values: arguments to substitute
/// </summary>
public sealed class StringFormatConverter : IMultiValueConverter {
	/// <summary>Default singleton instance, reusable across bindings.</summary>
	public static readonly StringFormatConverter Instance = new StringFormatConverter();

	public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture) {
		// A missing or non-string first value gives an empty string.
		if (values.Count == 0 || values[0] is not string format) {
			return string.Empty;
		}

		// For a single value (format only) this is an empty array, and the format string comes out
		// with no substitution.
		var args = new object?[values.Count - 1];
		for (var i = 1; i < values.Count; i++) {
			args[i - 1] = values[i];
		}

		try {
			return string.Format(culture, format, args);
		}
		catch (FormatException) {
			// A bad format, or a placeholder with no matching argument, shows the raw format
			// string and does not throw.
			return format;
		}
	}
}
