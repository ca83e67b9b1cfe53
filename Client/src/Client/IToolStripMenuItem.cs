/*
 * Menu item contract that extends IManagedMenuItem with AppKit state. It covers key equivalents,
 * images for several surfaces, child items, and delegate-based conditions for checking and
 * enabling. Separator and informative status are read-only.
 */
using System;
using System.Collections.Generic;
using Daldevel.Drawing;
using AppKit;
using Daldevel.RemoteDesktopManager.Services;

namespace Client
{
    public interface IToolStripMenuItem : IManagedMenuItem
    {
        /// <summary>
        /// Declared with new, so access through this interface binds to these members and not to
        /// those of IManagedMenuItem with the same names.
        /// </summary>
        new bool Alternate { get; set; }

        new bool CanLock { get; set; }

        new string KeyEquivalent { get; set; }

        new NSEventModifierMask KeyEquivalentModifierMask { get; set; }

        event EventHandler SubMenuDidNeedsUpdate;

        event EventHandler SubMenuWillNeedsUpdate;

        Boolean Checked { get; set; }

        Command Command { get; set; }

        Image DashboardLargeImage { get; set; }

        Image DashboardSmallImage { get; set; }

        List<IToolStripMenuItem> DropDownItems { get; set; }

        Boolean Enabled { get; set; }

        nint ID { get; set; }

        Image Image { get; set; }

        Boolean IsInformative { get; }

        Boolean IsSeparatorItem { get; }

        Image LargeImage { get; set; }

        Image RibbonLargeImage { get; set; }

        Image RibbonSmallImage { get; set; }

        Func<bool> ShouldCheck { get; set; }

        Func<bool> ShouldEnable { get; set; }

        Object Tag { get; set; }

        Image TemplateImage { get; set; }

        String Text { get; set; }

        String TextRibbon { get; set; }

        String SvgName { get; set; }
        Boolean Visible { get; set; }
    }
}
