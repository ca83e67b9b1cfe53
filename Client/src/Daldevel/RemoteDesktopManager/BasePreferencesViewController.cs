/*
 * A base class for preference pages. The parameterless, nib-name and engine constructors wrap
 * OptionManager.Options in an OptionModel exposed to bindings as "model"; the coder constructor
 * leaves Model null. The apply: and revert: actions call the virtual ApplyChanges and
 * RevertChanges hooks. Subclasses override those hooks together with OnClose, WillAppear,
 * UpdateWhenWindowIsKey and the abstract Icon. HasChanges raises key-value notifications so that
 * bound controls, such as the Apply or Revert buttons, can follow it. HighlightControlByTitle
 * walks the view tree to find a button by its title and gives it the focus.
 */
using System;

using Foundation;
using AppKit;
using System.Drawing;
using Daldevel.RemoteDesktopManager.ExternalProcesses;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    public abstract class BasePreferencesViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// This is the backing store for HasChanges. Write it only through the property, so that
        /// observers are notified.
        /// </summary>
        private bool _hasChanges;
        private OptionModel _model;
        #endregion

        #region Constructors

        public BasePreferencesViewController(NSCoder coder) : base(coder)
        {

        }
        public BasePreferencesViewController(string nibName) : base(nibName, NSBundle.MainBundle)
        {
            Model = new OptionModel(OptionManager.Options);
        }
        public BasePreferencesViewController() : base()
        {
            Model = new OptionModel(OptionManager.Options);
        }
        public BasePreferencesViewController(ConnectionEngine engine) : base(engine)
        {
            Model = new OptionModel(OptionManager.Options);
        }
        #endregion

        #region Properties

        #region HasChanges
        [Export("hasChanges")]
        public virtual bool HasChanges
        {
            get
            {
                return _hasChanges;
            }
            set
            {
                // Notifications fire only when the value really changes, so setting the same value
                // twice does not wake observers of "hasChanges".
                if (value != _hasChanges)
                {
                    // TypeResolver.ParseProperty turns the lambda into the key name, so the
                    // notified key matches the property that is read.
                    WillChangeValue(TypeResolver.ParseProperty(() => HasChanges));
                    _hasChanges = value;
                    DidChangeValue(TypeResolver.ParseProperty(() => HasChanges));
                }
            }
        }
        #endregion

        #region Model
        /// <summary>
        /// This is exposed to bindings as "model". The private setter means that only the
        /// constructors choose which options a page edits.
        /// </summary>
        [Export("model")]
        public OptionModel Model
        {
            get
            {
                return _model;
            }
            private set
            {
                _model = value;
            }
        }
        #endregion
        #endregion

        #region Methods
        [Action("apply:")]
        public void apply(NSObject sender)
        {
            // The result of ApplyChanges is discarded, so a false return only matters to code that
            // calls ApplyChanges directly.
            var x = ApplyChanges();
        }

        public abstract NSImage Icon { get; }

        /// <summary>
        /// The default reports success without doing anything. Subclasses put their save logic
        /// here.
        /// </summary>
        public virtual bool ApplyChanges()
        {
            return true;
        }

        public virtual void OnClose()
        {

        }

        public virtual void UpdateWhenWindowIsKey()
        {

        }
        [Action("revert:")]
        public void Revert(NSObject sender)
        {
            // As with apply:, the bool that RevertChanges returns is ignored when the call comes
            // from the UI action.
            var x = RevertChanges();
        }

        public virtual bool RevertChanges()
        {
            return true;
        }

        public virtual void WillAppear()
        {
        }

        /// <summary>
        /// Brings the page's control with that title (a checkbox or button) into view and gives it the focus; the
        /// settings search calls it on the page it opens.
        /// </summary>
        public void HighlightControlByTitle(string title)
        {
            var control = FindControlByTitle(View, title);
            if (control == null)
            {
                return;
            }

            // The control is scrolled into view before it is focused, so a control further down a
            // scroll view becomes visible.
            control.ScrollRectToVisible(control.Bounds);
            // Window is null when the page is not in a window. In that case only the scroll
            // happens.
            control.Window?.MakeFirstResponder(control);
        }

        /// <summary>
        /// This is a depth-first, pre-order search that returns the first NSButton whose Title
        /// equals the text exactly, including case. It returns null when no button matches, so
        /// HighlightControlByTitle does nothing.
        /// </summary>
        private static NSButton FindControlByTitle(NSView view, string title)
        {
            if (view == null)
            {
                return null;
            }

            if (view is NSButton button && button.Title == title)
            {
                return button;
            }

            // Child views are searched in order, and the first match found in any branch stops the
            // search.
            foreach (var subview in view.Subviews)
            {
                var found = FindControlByTitle(subview, title);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
        #endregion
    }
}
