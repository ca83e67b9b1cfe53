/*
 * Presents a dialog that asks which sessions a named macro should run on. The macro constructor
 * formats the prompt message and keeps the candidate connections. AwakeFromNib then builds a
 * SelectSessionViewController over them, preselects every one, and places its view inside the
 * gbConnectionsList box. SelectedConnections reads through to that child controller, so callers
 * get null until the nib has loaded and the user's current choice afterwards.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectBatchMacroScriptSessionsView")]
    public class SelectBatchMacroScriptSessionsView : BaseView
    {
        public SelectBatchMacroScriptSessionsView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectBatchMacroScriptSessionsView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("SelectBatchMacroScriptSessionsViewController")]
    public class SelectBatchMacroScriptSessionsViewController : BaseViewController
    {
        #region Private Fields

        /// <summary>
        /// The list of connections to draw in the selection
        /// </summary>
		readonly Connection[] _connections_to_load;

	    #endregion

        [Outlet]
        NSBox gbConnectionsList { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (gbConnectionsList != null)
            {
                gbConnectionsList.Dispose();
                gbConnectionsList = null;
            }

        }

        /// <summary>
        /// The connections currently selected in the SelectSessionViewController list
        /// </summary>
        public Connection[] SelectedConnections
        {
	        get
	        {
		        if (_selectSessionViewController == null)
			        return null;

		        return _selectSessionViewController.SelectedConnections;
	        }
        }

		public new SelectBatchMacroScriptSessionsView View => (SelectBatchMacroScriptSessionsView)base.View;

		string _message;
		/// <summary>
		/// Exported for bindings; the setter wraps the assignment in change notifications so bound
		/// controls see the new text.
		/// </summary>
		[Export("message")]
		string Message
		{
			get { return _message; }
			set
			{
				WillChangeValue(nameof(Message));
				_message = value;
				DidChangeValue(nameof(Message));
			}
		}

        public SelectBatchMacroScriptSessionsViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectBatchMacroScriptSessionsViewController(NSCoder coder) : base(coder) { }

		/// <param name="macroName"> The macro name to execute</param>
		/// <param name="connectionsToLoad">The connections to draw in the selection</param>
        public SelectBatchMacroScriptSessionsViewController(string macroName, Connection[] connectionsToLoad) : base("SelectBatchMacroScriptSessionsViewController", NSBundle.MainBundle)
        {
            // The macro name is inserted into the resource format string. Setting it in the
            // constructor means the text is in place before the nib's bindings first read it.
            Message = string.Format(UIResources.lblExecuteXOnTheFollowingSessions, macroName);
            _connections_to_load = connectionsToLoad;
        }

        SelectSessionViewController _selectSessionViewController = null;

        public override void AwakeFromNib()
        {
	        base.AwakeFromNib();

	        headerView.Title = UIResources.FrmSelectBatchMacroScriptSessions_WizardTitle;
	        headerView.Image = ImageResources.RibbonSessionToolLarge;

			// The child controller is created here, not in the constructor, because
			// gbConnectionsList is only connected once the nib has loaded.
			_selectSessionViewController = new SelectSessionViewController(_connections_to_load, false);
            // Every connection starts selected, matched by its ID, so accepting without changes
            // keeps the whole list selected.
            _selectSessionViewController.SelectedConnectionGuids = _connections_to_load.Select(connection => connection.ID).ToArray();
            // Embedding the child's view as the box content is what shows the list; reading View
            // also loads the child controller's nib.
            gbConnectionsList.ContentView = _selectSessionViewController.View;
        }
    }
}
