using System;
using System.Windows.Input;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// A command that runs a delegate, enabled while its optional predicate allows.
/// </summary>
internal sealed class RelayCommand(Action execute, Func<bool>? canExecute) : ICommand
{
	public event EventHandler? CanExecuteChanged;

	public bool CanExecute(object? parameter) => canExecute?.Invoke() ?? true;

	public void Execute(object? parameter) => execute();
}
