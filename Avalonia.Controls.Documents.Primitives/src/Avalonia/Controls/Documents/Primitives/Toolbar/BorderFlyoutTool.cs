/*
 * Lets the user choose which sides of the editor's target block get a border and how thick it is,
 * then writes the result to the block's BorderThickness. SelectedSides and SelectedThickness sit
 * between the template parts (four side toggles and a thickness combo) and the block. A user edit
 * in a part sets the matching property and calls ApplyBorderConfiguration, and any property change
 * is copied back into the parts. Editor selection, content and read-only changes call UpdateUI,
 * which reads the block's thickness back into both properties. The _updatingState flag is raised
 * around these programmatic writes so the handlers they trigger return early instead of echoing
 * the change.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using System;
using System.Windows.Input;
namespace Avalonia.Controls.Documents.Primitives.Toolbar;
/// <summary>
/// A composite tool for configuring block borders.
/// </summary>
[TemplatePart(PartLeftSide, typeof(ToggleButton))]
[TemplatePart(PartTopSide, typeof(ToggleButton))]
[TemplatePart(PartRightSide, typeof(ToggleButton))]
[TemplatePart(PartBottomSide, typeof(ToggleButton))]
[TemplatePart(PartThicknessCombo, typeof(ComboBox))]
public class BorderFlyoutTool : ActionTool
{
	/// <summary>
	/// The part name for the left side toggle.
	/// </summary>
	public const string PartLeftSide = "PART_LeftSide";
	/// <summary>
	/// The part name for the top side toggle.
	/// </summary>
	public const string PartTopSide = "PART_TopSide";
	/// <summary>
	/// The part name for the right side toggle.
	/// </summary>
	public const string PartRightSide = "PART_RightSide";
	/// <summary>
	/// The part name for the bottom side toggle.
	/// </summary>
	public const string PartBottomSide = "PART_BottomSide";
	/// <summary>
	/// The part name for the thickness combo box.
	/// </summary>
	public const string PartThicknessCombo = "PART_ThicknessCombo";
	/// <summary>
	/// Defines the <see cref="SelectedThicknessProperty"/> property.
	/// </summary>
	public static readonly StyledProperty<double> SelectedThicknessProperty =
		 AvaloniaProperty.Register<BorderFlyoutTool, double>(
			nameof(SelectedThickness), 1.0);
										 
	/// <summary>
	/// Defines the <see cref="SelectedSidesProperty"/> property.
	/// </summary>
	public static readonly StyledProperty<EditorBorderSides> SelectedSidesProperty =
		 AvaloniaProperty.Register<BorderFlyoutTool, EditorBorderSides>(
			nameof(SelectedSides), EditorBorderSides.All);
	/// <summary>
	/// Checked by UpdateUI, UpdateSideSelection, the combo handler and ApplyBorderConfiguration,
	/// which all return when it is set; each writer sets it in a try and clears it in finally.
	/// </summary>
	private bool _updatingState;
	/// <summary>
	/// Each part field stays null when the template has no element of that name or type, and every
	/// use checks for null first.
	/// </summary>
	private ToggleButton? _leftSideButton;
	private ToggleButton? _topSideButton;
	private ToggleButton? _rightSideButton;
	private ToggleButton? _bottomSideButton;
	private ComboBox? _thicknessComboBox;
	/// <summary>
	/// Initializes a new instance of the <see cref="BorderFlyoutTool"/> class.
	/// </summary>
	public BorderFlyoutTool()
	{
		// The command applies whatever SelectedSides and SelectedThickness hold at the moment it
		// runs.
		ApplyBorderConfigurationCommand = new RelayCommand(() => ApplyBorderConfiguration(), null);
	}
	/// <summary>
	/// Gets or sets the selected thickness.
	/// </summary>
	public double SelectedThickness
	{
		get => GetValue(SelectedThicknessProperty);
		set => SetValue(SelectedThicknessProperty, value);
	}
	/// <summary>
	/// Gets or sets the selected sides.
	/// </summary>
	public EditorBorderSides SelectedSides
	{
		get => GetValue(SelectedSidesProperty);
		set => SetValue(SelectedSidesProperty, value);
	}
	/// <summary>
	/// Gets the command that applies the selected border configuration.
	/// </summary>
	public ICommand ApplyBorderConfigurationCommand { get; }
	/// <inheritdoc/>
	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		// The parts are updated whatever set the property, whether a part, UpdateUI or outside
		// code.
		if (change.Property == SelectedSidesProperty)
		{
			UpdateSelectedSidesUI();
		}
		if (change.Property == SelectedThicknessProperty)
		{
			UpdateSelectedThicknessUI();
		}
	}
	/// <inheritdoc/>
	protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
	{
		base.OnApplyTemplate(e);
		_leftSideButton = e.NameScope.Find<ToggleButton>(PartLeftSide);
		_topSideButton = e.NameScope.Find<ToggleButton>(PartTopSide);
		_rightSideButton = e.NameScope.Find<ToggleButton>(PartRightSide);
		_bottomSideButton = e.NameScope.Find<ToggleButton>(PartBottomSide);
		_thicknessComboBox = e.NameScope.Find<ComboBox>(PartThicknessCombo);
		WireSideButton(_leftSideButton, EditorBorderSides.Left);
		WireSideButton(_topSideButton, EditorBorderSides.Top);
		WireSideButton(_rightSideButton, EditorBorderSides.Right);
		WireSideButton(_bottomSideButton, EditorBorderSides.Bottom);
		if (_thicknessComboBox is not null)
		{
			// The new value is stored and applied at once, with no separate confirm step.
			_thicknessComboBox.SelectionChanged += (_, _) =>
			{
				if (_updatingState)
				{
					return;
				}
				// Only a double SelectedItem counts as a thickness; other item types leave the
				// selection ignored.
				if (_thicknessComboBox.SelectedItem is double selectedThickness)
				{
					SetCurrentValue(SelectedThicknessProperty, selectedThickness);
					ApplyBorderConfiguration();
				}
			};
		}
		// UpdateUI loads the block's values first, then both parts are synced explicitly, because
		// parts found just now need their state even when the properties did not change and so
		// raised no change callback.
		UpdateUI();
		UpdateSelectedSidesUI();
		UpdateSelectedThicknessUI();
	}
	private void WireSideButton(ToggleButton? button, EditorBorderSides side)
	{
		// The side is captured per call, so each toggle's handler reports its own side.
		EditorBorderSides capturedSide = side;
		ToggleButton? capturedSender = button;
		if (capturedSender is null)
		{
			return;
		}
		capturedSender.IsCheckedChanged += (_, _) =>
		{
			// An indeterminate toggle (IsChecked null) counts as unchecked.
			UpdateSideSelection(capturedSide, capturedSender.IsChecked ?? false);
		};
	}
	private void UpdateSideSelection(EditorBorderSides side, bool isChecked)
	{
		if (_updatingState)
		{
			return;
		}
		var current = SelectedSides;
		// Example: with Left|Top selected, unchecking Top gives Left, while checking Top again
		// gives Left|Top unchanged and returns without applying anything.
		var next = isChecked
			? current | side
			: current & ~side;
		if (next == current)
		{
			return;
		}
		SetCurrentValue(SelectedSidesProperty, next);
		ApplyBorderConfiguration();
	}
	/// <inheritdoc/>
	protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);
		// These three subscriptions must match the three removals in OnDetachedFromVisualTree.
		if (EditorHost is not null)
		{
			((IInteractiveTextHost)EditorHost).SelectionChanged += OnEditorStateChanged;
			EditorHost.IsReadOnlyChanged += OnEditorStateChanged;
			((IInteractiveTextHost)EditorHost).ContentChanged += OnEditorStateChanged;
		}
		UpdateState();
	}
	/// <inheritdoc/>
	protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnDetachedFromVisualTree(e);
		if (EditorHost is not null)
		{
			((IInteractiveTextHost)EditorHost).SelectionChanged -= OnEditorStateChanged;
			EditorHost.IsReadOnlyChanged -= OnEditorStateChanged;
			((IInteractiveTextHost)EditorHost).ContentChanged -= OnEditorStateChanged;
		}
	}
	/// <summary>
	/// Only the shown values are refreshed here; the enabled state is worked out by UpdateState.
	/// </summary>
	private void OnEditorStateChanged(object? sender, EventArgs e) => UpdateUI();
	/// <inheritdoc/>
	protected override void UpdateState()
	{
		var editorHost = EditorHost;
		// The tool is enabled only with a host that is not read-only and has a target block.
		IsEnabled = editorHost is not null &&
			!editorHost.IsReadOnly &&
			TableTargets.GetTargetBlock(EditorHost) is not null;
	}
	private void UpdateUI()
	{
		if (_updatingState || EditorHost is null)
		{
			return;
		}
		try
		{
			_updatingState = true;
			// With no target block the properties keep their last values; finally still clears the
			// flag.
			var block = TableTargets.GetTargetBlock(EditorHost);
			if (block is null)
			{
				return;
			}
			var thickness = block.GetValue(Block.BorderThicknessProperty);
			// The largest side wins: a block thickness of (0, 2, 0, 3) gives 3, with the sides
			// Top|Bottom.
			var selectedThickness = Math.Max(
				Math.Max(thickness.Left, thickness.Top),
				Math.Max(thickness.Right, thickness.Bottom));
			// A block with no border shows thickness 1, so turning a side on gives a visible
			// border.
			SetCurrentValue(SelectedThicknessProperty, selectedThickness > 0 ? selectedThickness : 1);
			SetCurrentValue(SelectedSidesProperty, GetSelectedSides(thickness));
		}
		finally
		{
			_updatingState = false;
		}
	}
	/// <summary>
	/// A side counts as selected only when its thickness is above zero.
	/// </summary>
	private EditorBorderSides GetSelectedSides(Thickness thickness)
	{
		var sides = EditorBorderSides.None;
		if (thickness.Left > 0)
		{
			sides |= EditorBorderSides.Left;
		}
		if (thickness.Top > 0)
		{
			sides |= EditorBorderSides.Top;
		}
		if (thickness.Right > 0)
		{
			sides |= EditorBorderSides.Right;
		}
		if (thickness.Bottom > 0)
		{
			sides |= EditorBorderSides.Bottom;
		}
		return sides;
	}
	/// <summary>
	/// Applies the current border configuration to the selected block.
	/// </summary>
	public void ApplyBorderConfiguration()
	{
		// Read-only editors and writes made while syncing are ignored.
		if (_updatingState || EditorHost is null || EditorHost.IsReadOnly)
		{
			return;
		}
		var block = TableTargets.GetTargetBlock(EditorHost);
		if (block is null)
		{
			return;
		}
		// Example: Left|Top at thickness 2 gives (2, 2, 0, 0); no sides gives all zeros.
		var borderThickness = GetThickness(SelectedSides, SelectedThickness);
		// The cast yields null when the host is not a RichTextEditor or has no undo manager, and a
		// using on null simply does nothing at the end.
		var undoScope = (EditorHost as RichTextEditor)?.UndoManager?.BeginUndoUnit("Configure Block Border");
		try
		{
			// Raising the flag makes any editor-change callback raised by the block write return
			// at UpdateUI instead of rereading the block mid-change.
			_updatingState = true;
			using (undoScope)
			{
				block.SetValue(Block.BorderThicknessProperty, borderThickness);
				// When no side is left, the brush is cleared too, so the block keeps no border
				// colour.
				if (borderThickness.Left <= 0 &&
					borderThickness.Top <= 0 &&
					borderThickness.Right <= 0 &&
					borderThickness.Bottom <= 0)
				{
					block.ClearValue(Block.BorderBrushProperty);
				}
			}
		}
		finally
		{
			_updatingState = false;
		}
	}
	private Thickness GetThickness(EditorBorderSides sides, double thickness)
	{
		return new Thickness(
			sides.HasFlag(EditorBorderSides.Left) ? thickness : 0,
			sides.HasFlag(EditorBorderSides.Top) ? thickness : 0,
			sides.HasFlag(EditorBorderSides.Right) ? thickness : 0,
			sides.HasFlag(EditorBorderSides.Bottom) ? thickness : 0);
	}
	private void UpdateSelectedSidesUI()
	{
		// All four toggles are needed; with any one missing, none of them is updated.
		if (_leftSideButton is null ||
			_topSideButton is null ||
			_rightSideButton is null ||
			_bottomSideButton is null)
		{
			return;
		}
		try
		{
			// Setting IsChecked raises IsCheckedChanged, which UpdateSideSelection drops while the
			// flag is set.
			_updatingState = true;
			_leftSideButton.IsChecked = SelectedSides.HasFlag(EditorBorderSides.Left);
			_topSideButton.IsChecked = SelectedSides.HasFlag(EditorBorderSides.Top);
			_rightSideButton.IsChecked = SelectedSides.HasFlag(EditorBorderSides.Right);
			_bottomSideButton.IsChecked = SelectedSides.HasFlag(EditorBorderSides.Bottom);
		}
		finally
		{
			_updatingState = false;
		}
	}
	private void UpdateSelectedThicknessUI()
	{
		if (_thicknessComboBox is null)
		{
			return;
		}
		try
		{
			_updatingState = true;
			// Setting SelectedItem raises SelectionChanged, which the combo handler ignores while
			// the flag is set.
			_thicknessComboBox.SelectedItem = SelectedThickness;
		}
		finally
		{
			_updatingState = false;
		}
	}
}
