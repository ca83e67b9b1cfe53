/*
 * Edits one SyntaxHighlightingItem through a key-value observable model that wraps it, shown under
 * a header outlet. AwakeFromNib sets the header, builds the model from Item and then watches
 * IsRegex. While IsRegex is on, the case-sensitive and whole-word flags are forced off.
 * OnBeforeOKClick blocks confirmation until the keyword holds real content. Item is set only by
 * the item constructor, so that constructor is the one that supplies data before the nib wakes.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;
using Model = Client.Scaffolds.SyntaxHighlightingItemModel;
using Daldevel.RemoteDesktopManager.Properties;
using System.Text.RegularExpressions;
using Client;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SyntaxHighlightingViewController")]
    public class SyntaxHighlightingViewController : BaseViewController
    {
        /// <summary>
        /// Backing field for ItemModel. The observer and the OK check read it directly.
        /// </summary>
        private Model _model;

        public SyntaxHighlightingViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SyntaxHighlightingViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this controller from the main bundle and keeps the item for
        /// AwakeFromNib.
        /// </summary>
        public SyntaxHighlightingViewController(SyntaxHighlightingItem item) : base("SyntaxHighlightingViewController", NSBundle.MainBundle)
        {
            Item = item;
        }

        [Outlet] private HeaderView hvHeader { get; set; }

        /// <summary>
        /// Disposes the header outlet and nulls it, so that a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }

        public SyntaxHighlightingItem Item { get; private set; }

        public new SyntaxHighlightingView View => (SyntaxHighlightingView)base.View;

        /// <summary>
        /// Exported as "model" so that nib bindings can reach the model's properties by key path.
        /// </summary>
        [Export("model")]
        private Model ItemModel
        {
            get
            {
                return _model;
            }
            set
            {
                // The Will/Did pair makes bound controls re-read every "model." key path when a
                // new model is set.
                WillChangeValue("model");
                _model = value;
                DidChangeValue("model");
            }
        }

        #region Events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeader.Title = UIResources.gbSyntaxHighlighting;
            hvHeader.Image = ImageResources.DashboardCreatePlayListLarge;
            ItemModel = new Model(Item);
            // This has to run after ItemModel is assigned, because it observes the instance held
            // in _model at that moment.
            ObservingHandler.StartObserving(_model, nameof(_model.IsRegex), NSKeyValueObservingOptions.New, ObserveRegexChanged);
        }
        
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Whitespace and semicolons are stripped before the emptiness test. For example, " ;
            // ;" becomes "" and shows the error, while "a;b" becomes "ab" and passes.
            if (string.IsNullOrEmpty(Regex.Replace(_model.Keyword, @"[\s;]", string.Empty)))
            {
                var res = UIManager.ShowErrorMessage(Properties.MsgResources.AtLeastOneKeywordIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on each new IsRegex value, and acts only when it turns on.
        /// </summary>
        private void ObserveRegexChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            if (_model.IsRegex)
            {
                _model.IsCaseSensitive = false;
                _model.IsCompleteWord = false;
            }
        }

        #endregion
    }
}
