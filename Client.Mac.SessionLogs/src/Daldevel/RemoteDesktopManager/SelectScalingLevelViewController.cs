/*
 * Runs a dialog that holds one integer scaling level, which defaults to 100. The value is exposed
 * under the KVO key "scalingLevel", and the key's setter is private.
 */
using System;

using CoreGraphics;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectScalingLevelView")]
    public class SelectScalingLevelView : BaseView
    {
        public SelectScalingLevelView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectScalingLevelView(NSCoder coder) : base(coder) { }
    }

    [Register("SelectScalingLevelViewController")]
    public class SelectScalingLevelViewController : BaseViewController
    {
        #region Members

        /// <summary>
        /// Starts at 100 both here and in the constructor's default argument, so the native
        /// constructors also begin at 100.
        /// </summary>
        private int scalingLevel = 100;

        #endregion

        #region Constructors

        public SelectScalingLevelViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectScalingLevelViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Writes the field directly, so setting the starting level here raises no change
        /// notification.
        /// </summary>
        public SelectScalingLevelViewController(int scalingLevel = 100) : base("SelectScalingLevelViewController", NSBundle.MainBundle)
        {
            this.scalingLevel = scalingLevel;
        }

        #endregion

        #region Properties

        public new SelectScalingLevelView View
        {
            get
            {
                return (SelectScalingLevelView)base.View;
            }
        }


		[Export("scalingLevel")]
		public int ScalingLevel {
			get => scalingLevel;
			// The setter is private, so only this class can change the level, and each change
			// posts the "scalingLevel" KVO notifications.
			private set {
				WillChangeValue ("scalingLevel");
				scalingLevel = value;
				DidChangeValue ("scalingLevel");
			}
		}

        #endregion
	}
}
