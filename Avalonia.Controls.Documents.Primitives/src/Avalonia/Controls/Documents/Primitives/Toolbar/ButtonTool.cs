/*
 * Shows one button that runs the tool's Action against the editor host. Clicks go to
 * EditorActionRunner, and ExecuteActionAsync refuses to start while a previous run is still
 * awaited.
 */
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using System;
using System.Threading.Tasks;
namespace Avalonia.Controls.Documents.Primitives.Toolbar;
/// <summary>
/// A toolbar button that runs an editor action.
/// </summary>
[TemplatePart(PartButton, typeof(Button))]
public class ButtonTool : ActionTool
{
	/// <summary>
	/// The part name for the action button.
	/// </summary>
	public const string PartButton = "PART_Button";
    private Button? _button;
	private bool _isExecuting;
	/// <inheritdoc/>
	protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
	{
		base.OnApplyTemplate(e);
		// The handler is removed from the previous button first, so re-templating never leaves two
		// Click subscriptions.
		if (_button is not null)
		{
			_button.Click -= OnButtonClick;
		}
		_button = e.NameScope.Find<Button>(PartButton);
		if (_button is not null)
		{
			_button.Click += OnButtonClick;
		}
	}
	private void OnButtonClick(object? sender, Interactivity.RoutedEventArgs e)
	{
		EditorActionRunner.RunAction(ExecuteActionAsync, Action, this);
	}
	private async Task ExecuteActionAsync()
	{
		// _isExecuting blocks overlapping runs while an earlier one is still awaited.
		if (Action is null || EditorHost is null || _isExecuting)
		{
			return;
		}
		EnsureEditorFocus();
		_isExecuting = true;
		try
		{
			await Action.ExecuteAsync(EditorHost);
		}
		finally
		{
			// The guard is cleared and the state refreshed even when the action throws.
			_isExecuting = false;
			UpdateState();
		}
	}
}
