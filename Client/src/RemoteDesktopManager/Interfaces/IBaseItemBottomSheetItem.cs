using System;
using System.Collections.Generic;
using Android.Graphics;
using Daldevel.Drawing;

namespace RemoteDesktopManager.Interfaces;

/// <summary>
/// Entry in a bottom-sheet menu. An entry can be a header, a delete action, or hold a nested
/// SubMenu of further entries, and can carry a secondary MoreAction with its own icon.
/// </summary>
public interface IBaseItemBottomSheetItem
{
    Action Action { get; set; }
    /// <summary>
    /// Nullable so an entry may have no group or ordering assigned.
    /// </summary>
    int? GroupOrder { get; set; }
    string GuidIDString { get; set; }
    string Header { get; set; }
    Image Icon { get; set; }
    Color IconColor { get; set; }
    int? ID { get; set; }
    bool IsDeleteAction { get; set; }
    bool IsHeader { get; set; }
    bool IsSelected { get; set; }
    Action MoreAction { get; set; }
    Image MoreIcon { get; set; }
    int? Order { get; set; }
    List<IBaseItemBottomSheetItem> SubMenu { get; set; }
    string SubTitle { get; set; }
    string Title { get; set; }
    bool Visible { get; set; }
}
