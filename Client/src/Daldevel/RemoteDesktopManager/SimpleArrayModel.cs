/*
 * Array model that notifies one optional handler whenever its selection index changes, after the
 * base class has handled it.
 */
using System;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("SimpleArrayModel")]
    public class SimpleArrayModel : BaseArrayModel
    {
        #region Variables

        /// <summary>
        /// A plain delegate field rather than an event, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        public EventHandler OnSelectionChange;

        #endregion

        #region Constructors

        public SimpleArrayModel()
        {
        }

        #endregion

        #region Overrides

        protected override void SelectionIndexDidChange()
        {
            base.SelectionIndexDidChange();

            // Skipped when no handler is attached.
            if (OnSelectionChange != null) OnSelectionChange(this, EventArgs.Empty);
        }


        #endregion
    }
}
