/*
 * Builds a submenu with one child per FontFamily found among the action's available values. Each
 * child shows the family name in that family and carries the same action with the family as its
 * value. The list is filled on attaching to the visual tree and again after Action changes, and a
 * flag prevents filling it twice.
 */
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

public class FontFamilyMenuItem : EditorMenuItem {
    /// <summary>
    /// Used to prevent filling the submenu items multiple times
    /// </summary>
    private bool myMenuItemsFilled;
    
    // OnXXX 
    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e) {
        base.OnAttachedToVisualTree(e);
        this.FillSubMenus();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change) {
        base.OnPropertyChanged(change);
        if (change.Property == ActionProperty) {
            // Clearing the flag forces a rebuild for the new action even after an earlier fill.
            this.myMenuItemsFilled = false;
            this.FillSubMenus();
        }
    }

    private void FillSubMenus() {
        if (this.myMenuItemsFilled)
            return;
        
        // The flag is set before the action is checked, so an action that is not an
        // IPropertyAction leaves the submenu empty until Action changes.
        this.myMenuItemsFilled = true;
        this.Items.Clear();

        if (this.Action is not IPropertyAction propAction || propAction.GetAvailableValuesAsObjects() is not IEnumerable enumerable)
            return;

        foreach (object? item in enumerable) {
            // Values that are not FontFamily instances are skipped.
            if (item is FontFamily family) {
                this.Items.Add(new EditorMenuItem() {
                    Action = this.Action,
                    ActionValue = family,
                    Header = new TextBlock() { Text = family.Name, FontFamily = family }
                });
            }
        }
    }
}
