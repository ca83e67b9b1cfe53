using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Avalonia.Controls.Pdf.Converters;

/// <summary>
/// Converts <see cref="PdfViewMode"/> to a boolean indicating whether the mode is Continuous.
/// The parameter "invert" negates the result.
/// </summary>
public sealed class ViewModeIsContinuousConverter : IValueConverter {
	/// <summary>
	/// Converts a PdfViewMode to bool — Continuous returns true, anything else returns false.
	/// </summary>
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) {
		// Null or values of other types count as not continuous.
		bool isContinuous = value is PdfViewMode mode && mode == PdfViewMode.Continuous;
		// "invert" is matched without regard to case; any other parameter is ignored.
		return parameter is string p && p.Equals("invert", StringComparison.OrdinalIgnoreCase)
			? !isContinuous
			: isContinuous;
	}

	/// <summary>
	/// Converts a bool back into a PdfViewMode: true gives Continuous, anything else SinglePage.
	/// </summary>
	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) {
		// The "invert" parameter negates the checked state, matching Convert.
		bool invert = parameter is string p && p.Equals("invert", StringComparison.OrdinalIgnoreCase);
		return value is bool isChecked && isChecked != invert
			? PdfViewMode.Continuous
			: PdfViewMode.SinglePage;
	}
}
