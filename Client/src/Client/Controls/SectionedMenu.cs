/*
 * A menu that builds itself from titled sections and keeps its own list of section items, so items
 * can be looked up by position while separators and headers are skipped.
 */
using System;
using System.Collections.Generic;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client.Controls;

[Register("SectionedMenu")]
public class SectionedMenu : NSMenu
{
    private readonly List<NSMenuItem> menuItemList = [];

    public SectionedMenu()
    {
    }

    public SectionedMenu(NativeHandle handle) : base(handle)
    {
    }

    public SectionedMenu(NSCoder coder) : base(coder)
    {
    }

    /// <summary>
    /// Automatic enabling is off, which keeps the disabled section headers disabled.
    /// </summary>
    public override bool AutoEnablesItems
    {
        get => false;
    }

    public void AddSection(List<NSMenuItem> itemsList, string title = null)
    {
        // An empty list adds nothing, not even a separator.
        if (itemsList.Count <= 0) return;

        this.AddItem(new ToolStripSeparator());
        if (!string.IsNullOrEmpty(title))
        {
            this.AddItem(new NSMenuItem(title)
            {
                Enabled = false,
                IndentationLevel = 0
            });
        }

        foreach (var item in itemsList)
        {
            if (item == null) continue;

            var newItem = item;
            // The caller's own item object is indented and added; null entries are skipped.
            newItem.IndentationLevel = 1;

            this.AddItem(newItem);

            this.menuItemList.Add(newItem);
        }
    }

    public NSMenuItem GetItem(nint index)
    {
        // Indexes count only section items: with sections of 2 and 3 items, index 3 is the second
        // item of the second section, and an out-of-range index gives null.
        if (index >= this.menuItemList.Count || index < 0) return null;

        return this.menuItemList[(int)index];
    }
}
