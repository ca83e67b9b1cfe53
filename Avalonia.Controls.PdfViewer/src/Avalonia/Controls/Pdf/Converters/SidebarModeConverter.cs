using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Avalonia.Controls.Pdf.Converters;

/// <summary>
/// Converts <see cref="SidebarMode"/> to bool for IsChecked bindings.
/// </summary>
public sealed class SidebarModeConverter : IValueConverter {
	/// <summary>The target mode to check against.</summary>
	public SidebarMode TargetMode { get; set; }

	/// <summary>
	/// Converts SidebarMode to bool for checkbox binding.
	/// Returns true if the current mode matches the target mode.
	/// </summary>
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) {
		if (value is SidebarMode sidebarMode) {
			// Each toggle has its own converter instance with its own TargetMode.
			return sidebarMode == TargetMode;
		}
		// Null or a value of another type leaves the toggle unchecked.
		return false;
	}

	/// <summary>
	/// Converts checkbox bool back to SidebarMode.
	/// Returns TargetMode if checked, SidebarMode.None if unchecked.
	/// </summary>
	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) {
		// Unchecking any toggle gives None, so the sidebar closes; it does not fall back to
		// another mode.
		if (value is bool isChecked && isChecked) {
			return TargetMode;
		}
		return SidebarMode.None;
	}
}
