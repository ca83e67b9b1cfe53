using System;
using System.Linq;
using AppKit;
using Foundation;
using Amazon.EC2.Model;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary> Class AWS Key Pair View. </summary>
    [Register("AwsKeyPairsView")]
    public class AwsKeyPairsView : BaseView
    {
        /// <summary> Constructor. </summary>
        /// <param name="handle"> The handle. </param>
        public AwsKeyPairsView(IntPtr handle) : base(handle) { }

        /// <summary> Constructor. </summary>
        /// <param name="coder"> The decoder. </param>
        [Export("initWithCoder:")]
        public AwsKeyPairsView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }

    /// <summary> Class AWS Key Pairs View Controller. </summary>
    [Register("AwsKeyPairsViewController")]
    public class AwsKeyPairsViewController : BaseViewController, IEmbeddedAwsPanel
    {
        #region Fields

        /// <summary>
        /// Parent whose action buttons this panel drives. It is set only by the parent constructor,
        /// so it is null when the controller is built from a handle or a coder.
        /// </summary>
        private readonly EmbeddedAwsViewController _embeddedAwsViewController;

        private AwsKeyPairWrapper[] _keyPairsTableView;

        #endregion

        #region Properties

        /// <summary> Gets the current key pair. </summary>
        /// <value> The current key pair. </value>
        public KeyPairInfo CurrentKeyPair
        {
            // Returns the first selected key pair. It returns null when the array controller
            // reports no selection or the selected object is not a key pair wrapper.
            get
            {
                if (this.acKeyPairs.SelectedObjects == null)
                {
                    return null;
                }

                if (this.acKeyPairs.SelectedObjects.Length == 0)
                {
                    return null;
                }

                var wrapper = this.acKeyPairs.SelectedObjects[0] as AwsKeyPairWrapper;
                return wrapper?.AwsKeyPair;
            }
        }

        /// <summary> Gets the view. </summary>
        /// <value> The view. </value>
        public new AwsKeyPairsView View => (AwsKeyPairsView)base.View;

        /// <summary> Gets or sets the source for the key pairs table view. </summary>
        /// <value> The key pairs table view. </value>
        [Export("keyPairsTableView")]
        private AwsKeyPairWrapper[] KeyPairsTableView
        {
            get => this._keyPairsTableView; 
            set
            {
                // The Will/DidChange notifications let the bindings on "keyPairsTableView" see the
                // new array. Setting only the field would leave the table showing stale rows.
                this.WillChangeValue("keyPairsTableView");
                this._keyPairsTableView = value;
                this.DidChangeValue("keyPairsTableView");
            }
        }

        [Outlet]
        private NSArrayController acKeyPairs { get; set; }

        #endregion

        #region Constructors

        /// <summary> Constructor. </summary>
        /// <param name="handle"> The handle. </param>
        public AwsKeyPairsViewController (IntPtr handle) : base (handle)
		{
		}

        /// <summary> Constructor. </summary>
        /// <param name="coder"> The decoder. </param>
        [Export("initWithCoder:")]
        public AwsKeyPairsViewController(NSCoder coder) : base (coder)
		{
		}

        /// <summary> Constructor. </summary>
        /// <param name="parent"> The parent. </param>
        public AwsKeyPairsViewController(EmbeddedAwsViewController parent) : base("AwsKeyPairsView", NSBundle.MainBundle)
        {
            this._embeddedAwsViewController = parent;
        }

        #endregion

        #region Public Methods

        /// <summary> Load data in controls. </summary>
        public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
        {
            var errorInfo = new AwsManager.AwsErrorInfo();
            // The out parameter overwrites errorInfo, so the instance created above is never read.
            var keyPairInfo = AwsManager.GetKeyPairs(awsApiCallInfo, out errorInfo);

            if (errorInfo != null)
            {
                // An error without a code is not shown. A shown error does not end the load, so a
                // returned list is still displayed.
                if (!string.IsNullOrEmpty(errorInfo.ErrorCode))
                {
                    Managers.UIManager.ShowErrorMessage(Properties.MsgResources.TheServerReturnedAnError, errorInfo.Message);
                }
            }
            
            // On a null result the table keeps its previous rows, and only the parent's action
            // states are refreshed.
            if (keyPairInfo == null)
            {
                NormalizeControlsState();
                return;}
            
            // Action states are refreshed before the table is emptied, while the old selection is
            // still in place.
            if (keyPairInfo.Count == 0)
            {
                NormalizeControlsState();
                this.KeyPairsTableView = new AwsKeyPairWrapper[0];
                return;
            }

            // This is read before the table source is replaced, so the name compared below is
            // that of the key pair selected before the reload.
            var preferredKeyPairName = this.CurrentKeyPair?.KeyName;

            this.KeyPairsTableView = keyPairInfo.Select(keyPair => new AwsKeyPairWrapper(keyPair)).ToArray();
            if (this._keyPairsTableView != null)
            {
                // Matching by name selects nothing when no key pair has that name. If names
                // repeat, all matches are selected and CurrentKeyPair uses the first.
                this.acKeyPairs.SelectedObjects = this._keyPairsTableView.Where(w => w.KeyName == preferredKeyPairName).ToArray();
            }
        }

        #endregion

        #region Base Class Override

        /// <summary> View did load. </summary>
        public override void ViewDidLoad()
        {
            ObservingHandler.StartObserving(this.acKeyPairs, "selection.keyName", NSKeyValueObservingOptions.New, () => this.NormalizeControlsState());
        }
        #endregion

        #region Private Methods
        
        private EmbeddedAwsViewController.AwsActionState BuildActionState()
        {
            // This panel always reports key-pair creation as unavailable, whatever the selection.
            return new EmbeddedAwsViewController.AwsActionState
            {
                SecurityKeyPairCanCreate = false,
            };
        }

        private void NormalizeControlsState()
        {
            this._embeddedAwsViewController.SetControlStatesDeep(this.BuildActionState());
        }

        void ReleaseDesignerOutlets()
        {
            if (this.acKeyPairs != null)
            {
                this.acKeyPairs.Dispose();
                this.acKeyPairs = null;
            }
        }

        #endregion

        #region Nested Types

        /// <summary> Wraps an AWS key pair for display in the table view. </summary>
        private class AwsKeyPairWrapper : NSObject
        {
            /// <summary> Constructor. </summary>
            /// <param name="awsKeyPair"> The AWS key pair. </param>
            public AwsKeyPairWrapper(KeyPairInfo awsKeyPair)
            {
                this.AwsKeyPair = awsKeyPair;
            }

            /// <summary> Gets or sets the AWS key pair. </summary>
            public KeyPairInfo AwsKeyPair { get; set; }

            /// <summary>
            /// These exported keys are the names the table columns bind to, so renaming one breaks
            /// its binding. Each getter reads AwsKeyPair and needs it to be non-null.
            /// </summary>
            [Export("keyFingerprint")]
            public string KeyFingerprint => this.AwsKeyPair.KeyFingerprint;

            [Export("keyName")]
            public string KeyName => this.AwsKeyPair.KeyName;
        }

        #endregion
    }
}
