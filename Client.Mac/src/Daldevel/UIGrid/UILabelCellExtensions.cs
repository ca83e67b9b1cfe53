using AppKit;
using Foundation;

namespace Daldevel.UIGrid
{
    /// <summary>
    /// Binds a label cell's native label and hands the cell back, as UIControlCellExtensions does for the
    /// control cells, so a label can be created, bound and added to a row in one expression.
    /// </summary>
    public static class UILabelCellExtensions
    {
        public static UILabelCell Bind(this UILabelCell cell, string binding, NSObject observable, string keyPath)
        {
            cell.NativeLabel.Bind(binding, observable, keyPath);
            return cell;
        }

        public static UILabelCell Bind(this UILabelCell cell, string binding, NSObject observable, string keyPath, BindingOptions options)
        {
            cell.NativeLabel.Bind(binding, observable, keyPath, options);
            return cell;
        }
    }
}
