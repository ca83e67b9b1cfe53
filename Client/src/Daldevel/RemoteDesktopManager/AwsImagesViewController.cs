using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Amazon.EC2;
using Amazon.EC2.Model;
using Daldevel.RemoteDesktopManager.Business.Aws;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary> Class AWS AMIs View. </summary>
    [Register("AwsImagesView")]
    public class AwsImagesView : BaseView
    {
        #region Properties

        #endregion

        #region Constructors

        /// <summary> Constructor. </summary>
        /// <param name="handle"> The handle. </param>
        public AwsImagesView(IntPtr handle) : base(handle) { }

        /// <summary> Constructor. </summary>
        /// <param name="coder"> The decoder. </param>
        [Export("initWithCoder:")]
        public AwsImagesView(NSCoder coder) : base(coder) { }

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }

    /// <summary> Class AWS AMIs View Controller. </summary>
    [Register("AwsImagesViewController")]
    public class AwsImagesViewController : BaseViewController, IEmbeddedAwsPanel
    {
        #region Fields

        /// <summary>
        /// Parent whose action buttons this panel drives. It is set only by the parent constructor,
        /// so it is null when the controller is built from a handle or a coder.
        /// </summary>
        private readonly EmbeddedAwsViewController _embeddedAwsViewController;

        private AwsImageWrapper[] _imageTableView;

        #endregion

        #region Properties

        /// <summary> Gets the current image. </summary>
        /// <value> The current image. </value>
        public Image CurrentImage
        {
            // Returns the first selected image. It returns null when the array controller reports
            // no selection or the selected object is not an image wrapper.
            get{
                if (this.acImages.SelectedObjects == null)
                {
                    return null;
                }

                if (this.acImages.SelectedObjects.Length == 0)
                {
                    return null;
                }

                var wrapper = this.acImages.SelectedObjects[0] as AwsImageWrapper;
                return wrapper?.AwsImage;
            }
        }

        /// <summary> Gets the view. </summary>
        /// <value> The view. </value>
        public new AwsImagesView View => (AwsImagesView)base.View;

        /// <summary> Gets or sets the source for the image table view. </summary>
        /// <value> The image table view. </value>
        [Export("imagesTableView")]
        private AwsImageWrapper[] ImageTableView
        {
            get => this._imageTableView; 
            set
            {
                // The Will/DidChange notifications let the bindings on "imagesTableView" pick up
                // the new array. Assigning the field alone would leave the table showing the old
                // rows.
                this.WillChangeValue("imagesTableView");
                this._imageTableView = value;
                this.DidChangeValue("imagesTableView");
            }
        }

        [Outlet]
        private NSArrayController acImages { get; set; }

        #endregion

        #region Constructors

        /// <summary> Constructor. </summary>
        /// <param name="handle"> The handle. </param>
        public AwsImagesViewController (IntPtr handle) : base (handle)
		{
		}

        /// <summary> Constructor. </summary>
        /// <param name="coder"> The decoder. </param>
        [Export("initWithCoder:")]
        public AwsImagesViewController(NSCoder coder) : base (coder)
		{
		}

        /// <summary> Constructor. </summary>
        /// <param name="parent"> The parent. </param>
        public AwsImagesViewController(EmbeddedAwsViewController parent) : base("AwsImagesView", NSBundle.MainBundle)
        {
            this._embeddedAwsViewController = parent;
        }

        #endregion

        #region Public Methods

        /// <summary> Load data in controls. </summary>
        public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
        {
            // Captured before the reload, because replacing the table source replaces the wrapper
            // objects that held the selection. The id is used afterwards to reselect the same
            // image; it is null when nothing was selected.
            var preferredImageId = this.CurrentImage?.ImageId;

            var errorInfo = new AwsManager.AwsErrorInfo();
            // Only images owned by the calling account ("self") are requested. The out parameter
            // overwrites errorInfo, so the instance created above is never read.
            var image = AwsManager.GetAmi(awsApiCallInfo, new List<String> { "self" }, out errorInfo);

            if (errorInfo != null)
            {
                // An error object without a code is not reported. A reported error does not stop
                // processing, so any returned list is still shown.
                if (!string.IsNullOrEmpty(errorInfo.ErrorCode))
                {
                    Managers.UIManager.ShowErrorMessage(Properties.MsgResources.TheServerReturnedAnError, errorInfo.Message);
                }
            }

            // On a null result the previous table contents stay in place, and only the parent's
            // action states are recomputed.
            if (image == null)
            {
                NormalizeControlsState();
                return;
            }

            // Action states are computed after the table is cleared, so they reflect the
            // empty selection.
            if (image.Count == 0)
            {
                this.ImageTableView = new AwsImageWrapper[0];
                NormalizeControlsState();
                return;
            }

            this.ImageTableView = image.Select(awsImage => new AwsImageWrapper(awsImage)).ToArray();

            if (this._imageTableView != null)
            {
                // Selecting by id leaves no selection when the previous image is absent from the
                // new list. If ids repeat, every match is selected and CurrentImage uses the
                // first.
                this.acImages.SelectedObjects = this._imageTableView.Where(w => w.ImageId == preferredImageId).ToArray();
            }
        }

        #endregion

        #region Base Class Override

        /// <summary> View did load. </summary>
        public override void ViewDidLoad()
        {
            ObservingHandler.StartObserving(this, "acImages.selectionIndexes", NSKeyValueObservingOptions.New, () => this.NormalizeControlsState());
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Launch is enabled only while an image is selected.
        /// </summary>
        private EmbeddedAwsViewController.AwsActionState BuildActionState()
        {
            return new EmbeddedAwsViewController.AwsActionState
            {
                InstanceCanLaunch = this.CurrentImage != null,
            };
        }

        private void NormalizeControlsState()
        {
            this._embeddedAwsViewController.SetControlStatesDeep(this.BuildActionState());
        }

        void ReleaseDesignerOutlets()
        {
            if (this.acImages != null)
            {
                this.acImages.Dispose();
                this.acImages = null;
            }
        }

        #endregion

        #region Nested Types

        /// <summary> Wraps an AWS image for display in the table view. </summary>
        private class AwsImageWrapper : NSObject
        {
            /// <summary> Constructor. </summary>
            /// <param name="awsImage"> The AWS image. </param>
            public AwsImageWrapper(Image awsImage)
            {
                this.AwsImage = awsImage;
            }

            /// <summary> Gets or sets the AWS image. </summary>
            public Image AwsImage { get; set; }

            /// <summary>
            /// These exported keys are the names the table columns bind to, so renaming one breaks
            /// its binding. Each getter reads AwsImage and needs it to be non-null.
            /// </summary>
            [Export("description")]
            public string ImageDescription => this.AwsImage.Description;

            [Export("imageId")]
            public string ImageId => this.AwsImage.ImageId;

            [Export("name")]
            public string Name => this.AwsImage.Name;

            [Export("ownerId")]
            public string OwnerId => this.AwsImage.OwnerId;
        }

        #endregion
    }
}
