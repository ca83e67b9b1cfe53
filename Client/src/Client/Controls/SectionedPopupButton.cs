/*
 * A popup button whose menu is a SectionedMenu installed by each constructor. It offers section
 * building and raises SelectionChanged with the chosen item when the user activates the button.
 */
using System;
using System.Collections.Generic;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client.Controls;

[Register("SectionedPopupButton")]
public class SectionedPopupButton : NSPopUpButton
{
    public delegate void SelectionChangedEventHandler(object sender, NSMenuItem item);

    public event SelectionChangedEventHandler SelectionChanged;

    public SectionedPopupButton()
    {
        this.Initialize();
    }

    public SectionedPopupButton(NativeHandle handle) : base(handle)
    {
        this.Initialize();
    }

    public SectionedPopupButton(NSCoder coder) : base(coder)
    {
        this.Initialize();
    }

    public void AddSection(List<NSMenuItem> itemsList, string title = null)
    {
        // Does nothing if the menu has been replaced by another type.
        if (this.Menu is SectionedMenu menu)
        {
            menu.AddSection(itemsList, title);
        }
    }

    /// <summary>
    /// The index follows SectionedMenu's item numbering rather than the raw menu position; an
    /// unknown index selects the first section item instead.
    /// </summary>
    public override void SelectItem(nint index)
    {
        if (this.Menu is SectionedMenu menu)
        {
            var item = menu.GetItem(index);

            if (item != null)
            {
                this.SelectItem(menu.GetItem(index));
            }
            else
            {
                this.SelectItem(menu.GetItem(0));
            }
        }
    }

    private void Initialize()
    {
        this.Menu = new SectionedMenu();
        this.Activated += this.OnActivated;
    }

    private void OnActivated(object sender, EventArgs args)
    {
        // Passes the item that is selected at the moment of activation.
        SelectionChanged?.Invoke(sender, this.SelectedItem);
    }
}
