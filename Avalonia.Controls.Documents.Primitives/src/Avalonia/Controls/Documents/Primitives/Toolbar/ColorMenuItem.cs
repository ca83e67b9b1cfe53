/*
 * Builds a submenu of colour entries for a property action, plus an optional "No Color" entry, and
 * shows the current value as a swatch icon. The children are built once and rebuilt only when
 * Action, Palette or ShowClearItem changes. The swatch is refreshed when the item joins the visual
 * tree.
 */
using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using System.Collections.Generic;
namespace Avalonia.Controls.Documents.Primitives.Toolbar;
/// <summary>
/// A menu item containing a standard color palette.
/// </summary>
public class ColorMenuItem : EditorMenuItem
{
	/// <summary>
	/// Defines the <see cref="PaletteProperty"/> property.
	/// </summary>
	public static readonly StyledProperty<IReadOnlyList<Color>?> PaletteProperty =
		 AvaloniaProperty.Register<ColorMenuItem, IReadOnlyList<Color>?>(nameof(Palette));
										 
	/// <summary>
	/// Defines the <see cref="ShowClearItemProperty"/> property.
	/// </summary>
	public static readonly StyledProperty<bool> ShowClearItemProperty =
		 AvaloniaProperty.Register<ColorMenuItem, bool>(nameof(ShowClearItem), true);
										 
	/// <summary>
	/// Used only when Palette is null; its twelve entries become the default menu.
	/// </summary>
	private static readonly Color[] StandardPalette =
	[
		Color.Parse("#000000"),
		Color.Parse("#404040"),
		Color.Parse("#808080"),
		Color.Parse("#C00000"),
		Color.Parse("#FF0000"),
		Color.Parse("#FFC000"),
		Color.Parse("#FFFF00"),
		Color.Parse("#00B050"),
		Color.Parse("#00B0F0"),
		Color.Parse("#0070C0"),
		Color.Parse("#002060"),
		Color.Parse("#7030A0")
	];
	/// <summary>
	/// Set once the children are built; OnPropertyChanged clears it to force a rebuild.
	/// </summary>
	private bool _isInitialized;
	private Border? _swatch;
	/// <summary>
	/// Gets or sets the color palette.
	/// </summary>
	public IReadOnlyList<Color>? Palette
	{
		get => GetValue(PaletteProperty);
		set => SetValue(PaletteProperty, value);
	}
	/// <summary>
	/// Gets or sets a value indicating whether the clear item is shown.
	/// </summary>
	public bool ShowClearItem
	{
		get => GetValue(ShowClearItemProperty);
		set => SetValue(ShowClearItemProperty, value);
	}
	/// <inheritdoc/>
	protected override void OnAttachedToVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);
		EnsureChildren();
		UpdateSwatch();
	}
	/// <inheritdoc/>
	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == ActionProperty ||
			change.Property == PaletteProperty ||
			change.Property == ShowClearItemProperty)
		{
			_isInitialized = false;
			EnsureChildren();
		}
	}
	private void UpdateSwatch()
	{
		// Without a property action or an editor host, the swatch keeps whatever it last showed.
		if (Action is not IPropertyAction propertyAction || EditorHost is null)
		{
			return;
		}
		Color? selectedColor = null;
		// A Color or a solid brush sets the swatch; any other value, including null, shows it as
		// transparent.
		var value = propertyAction.GetValueAsObject(EditorHost);
		if (value is Color color)
		{
			selectedColor = color;
		}
		else if (value is ISolidColorBrush brush)
		{
			selectedColor = brush.Color;
		}
		EnsureSwatch();
		if (_swatch is not null)
		{
		_swatch.Background = selectedColor is { } swatchColor
				? new SolidColorBrush(swatchColor)
				: Brushes.Transparent;
		}
	}
	private void EnsureSwatch()
	{
		if (_swatch is not null)
		{
			return;
		}
		// Created once and reused as this item's Icon on every later refresh.
		_swatch = new Border();
		_swatch.Classes.Add("colorMenuSwatch");
		Icon = _swatch;
	}
	private void EnsureChildren()
	{
		if (_isInitialized)
		{
			return;
		}
		_isInitialized = true;
		// The old children are always removed, so a non-property action leaves the submenu empty.
		Items.Clear();
		if (Action is not IPropertyAction)
		{
			return;
		}
		EnsureSwatch();
		// An empty Palette gives no colour entries, just the separator and clear entry when
		// ShowClearItem is on.
		var colors = Palette ?? StandardPalette;
		for (var i = 0; i < colors.Count; i++)
		{
			var color = colors[i];
			var brush = new SolidColorBrush(color);
			// Each entry shares this item's Action and passes its own brush as the value, with the
			// colour's text form as the header.
			Items.Add(new EditorMenuItem
			{
				Action = Action,
				ActionValue = brush,
				Header = color.ToString(),
				Icon = CreateSwatch(brush)
			});
		}
		if (ShowClearItem)
		{
			Items.Add(new Separator());
			// A null ActionValue marks the entry that removes the colour.
			Items.Add(new EditorMenuItem
			{
				Action = Action,
				ActionValue = null,
				Header = "No Color"
			});
		}
	}
	private static Border CreateSwatch(ISolidColorBrush brush)
	{
		var swatch = new Border
		{
			Background = brush
		};
		swatch.Classes.Add("colorMenuSwatch");
		return swatch;
	}
}
