/*
 * Gives access to an object's list of logical children in the Avalonia logical tree.
 */
using Avalonia.Collections;
using Avalonia.LogicalTree;

internal interface IHasLogicalChildren
{
    IAvaloniaList<ILogical> LogicalChildren { get; }
}
