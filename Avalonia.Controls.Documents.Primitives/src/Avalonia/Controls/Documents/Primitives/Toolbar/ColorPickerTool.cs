using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
namespace Avalonia.Controls.Documents.Primitives.Toolbar;
/// <summary>
/// A rich text editor tool that provides an interactive color picker.
/// </summary>
[TemplatePart(PartColorSpectrum, typeof(ColorSpectrum))]
[TemplatePart(PartHueSlider, typeof(ColorSlider))]
[TemplatePart(PartAlphaSlider, typeof(ColorSlider))]
public class ColorPickerTool : ColorTool
{
	/// <summary>
	/// The name of the color spectrum template part.
	/// </summary>
	public const string PartColorSpectrum = "PART_ColorSpectrum";
	/// <summary>
	/// The name of the hue slider template part.
	/// </summary>
	public const string PartHueSlider = "PART_HueSlider";
	/// <summary>
	/// The name of the alpha slider template part.
	/// </summary>
	public const string PartAlphaSlider = "PART_AlphaSlider";
	private ColorSpectrum? _colorSpectrum;
	private ColorSlider? _hueSlider;
	private ColorSlider? _alphaSlider;
    /// <summary>
    /// This holds the picker state, so hue and alpha are kept while the selection has no colour.
    /// The initial value is opaque with hue 0, full value and no saturation.
    /// </summary>
    private HsvColor _cachedHsvColor = new(1, 0, 1, 1);
	/// <summary>
	/// Defines the <see cref="IsAlphaVisibleProperty"/> property.
	/// </summary>
	public static readonly StyledProperty<bool> IsAlphaVisibleProperty =
		 AvaloniaProperty.Register<ColorPickerTool, bool>(nameof(IsAlphaVisible), true);
										 
	/// <summary>
	/// Gets or sets a value indicating whether the alpha slider should be shown.
	/// </summary>
	public bool IsAlphaVisible
	{
		get => GetValue(IsAlphaVisibleProperty);
		set => SetValue(IsAlphaVisibleProperty, value);
	}
	/// <inheritdoc/>
	protected override void OnTemplateAttached(TemplateAppliedEventArgs e)
	{
		// Remove old event handlers
		if (_colorSpectrum is not null)
		{
			_colorSpectrum.ColorChanged -= OnColorSpectrumChanged;
		}
		if (_hueSlider is not null)
		{
			_hueSlider.ColorChanged -= OnHueSliderChanged;
		}
		if (_alphaSlider is not null)
		{
			_alphaSlider.ColorChanged -= OnAlphaSliderChanged;
		}
		_colorSpectrum = e.NameScope.Find<ColorSpectrum>(PartColorSpectrum);
		_hueSlider = e.NameScope.Find<ColorSlider>(PartHueSlider);
		_alphaSlider = e.NameScope.Find<ColorSlider>(PartAlphaSlider);
		// Add new event handlers
		if (_colorSpectrum is not null)
		{
			_colorSpectrum.ColorChanged += OnColorSpectrumChanged;
		}
		if (_hueSlider is not null)
		{
			_hueSlider.ColorChanged += OnHueSliderChanged;
		}
		if (_alphaSlider is not null)
		{
			_alphaSlider.ColorChanged += OnAlphaSliderChanged;
		}
	}
	/// <summary>
	/// Updates the color picker controls to display the specified RGB color.
	/// </summary>
	/// <param name="currentColor">
	/// The RGB color selected by the current document position, or <see langword="null"/> when the
	/// selection has no meaningful color. Even when it is <see langword="null"/>, the controls should
	/// not be forced to black/white, since the user likely wants to pick a color to replace it.
	/// </param>
	protected override void OnSelectedColorRefreshed(Color? currentColor)
	{
		if (currentColor.HasValue)
		{
			// The HsvColor constructor takes alpha first, then hue, saturation and value.
			_cachedHsvColor = currentColor.Value.ToHsv();
		}
		else // Keep the last picked hue at full opacity, saturation and value
		{
			// Alpha, saturation and value are reset to 1 and only the hue is kept, so the picker
			// is not left on black or white.
			_cachedHsvColor = new HsvColor(1d, _cachedHsvColor.H, 1d, 1d);
		}
		RefreshColorPickerUI();
	}
	private void RefreshColorPickerUI()
	{
		if (_colorSpectrum is not null)
		{
			_colorSpectrum.HsvColor = _cachedHsvColor;
		}
		if (_hueSlider is not null)
		{
			_hueSlider.HsvColor = _cachedHsvColor;
		}
		if (_alphaSlider is not null)
		{
			_alphaSlider.HsvColor = _cachedHsvColor;
		}
	}
	private void OnColorSpectrumChanged(object? sender, ColorChangedEventArgs e)
	{
		// IsUpdating blocks the ColorChanged events raised when RefreshColorPickerUI sets the
		// controls, so one drag pushes only one colour.
		if (IsUpdating || EditorHost is null || _colorSpectrum is null)
		{
			return;
		}
		IsUpdating = true;
		try
		{
			var spectrumEffectiveColor = _colorSpectrum.HsvColor;
			// The spectrum supplies saturation and value only. Alpha and hue come from the cache,
			// so the sliders keep control of those.
			_cachedHsvColor = new HsvColor(_cachedHsvColor.A, _cachedHsvColor.H, spectrumEffectiveColor.S, spectrumEffectiveColor.V);
			RefreshColorPickerUI();
			PushColor(_cachedHsvColor.ToRgb());
		}
		finally
		{
			IsUpdating = false;
		}
	}
	private void OnHueSliderChanged(object? sender, ColorChangedEventArgs e)
	{
		if (IsUpdating || EditorHost is null || _hueSlider is null)
		{
			return;
		}
		IsUpdating = true;
		try
		{
			var hueEffectiveColor = _hueSlider.HsvColor;
			// Only the hue is taken from the slider; the other components are kept.
			_cachedHsvColor = new HsvColor(_cachedHsvColor.A, hueEffectiveColor.H, _cachedHsvColor.S, _cachedHsvColor.V);
			RefreshColorPickerUI();
			PushColor(_cachedHsvColor.ToRgb());
		}
		finally
		{
			IsUpdating = false;
		}
	}
	private void OnAlphaSliderChanged(object? sender, ColorChangedEventArgs e)
	{
		if (IsUpdating || EditorHost is null || _alphaSlider is null)
		{
			return;
		}
		IsUpdating = true;
		try
		{
			var alphaEffectiveColor = _alphaSlider.HsvColor;
			// Only the alpha is taken from the slider, so changing opacity leaves hue, saturation
			// and value unchanged.
			_cachedHsvColor = new HsvColor(alphaEffectiveColor.A, _cachedHsvColor.H, _cachedHsvColor.S, _cachedHsvColor.V);
			RefreshColorPickerUI();
			PushColor(_cachedHsvColor.ToRgb());
		}
		finally
		{
			IsUpdating = false;
		}
	}
}
