using AppKit;
using Foundation;

namespace Daldevel.UIGrid
{
    /// <summary>
    /// Binds a grid cell's native control and hands the cell back, so a cell can be created, bound and added to a
    /// row in one expression.
    /// </summary>
    public static class UIControlCellExtensions
    {
        public static T Bind<T>(this T cell, string binding, NSObject observable, string keyPath) where T : UIControlCell
        {
            cell.NativeControl.Bind(binding, observable, keyPath);
            return cell;
        }

        public static T Bind<T>(this T cell, string binding, NSObject observable, string keyPath, BindingOptions options) where T : UIControlCell
        {
            cell.NativeControl.Bind(binding, observable, keyPath, options);
            return cell;
        }
    }
}
