/*
 * A view registered under its class name for Objective-C. Both constructors only pass to BaseView,
 * and it adds no behaviour.
 */
using AppKit;
using Client;
using Client.Controls;
using CoreGraphics;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(CredentialSelectionView))]
    public partial class CredentialSelectionView : BaseView
	{
		public CredentialSelectionView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public CredentialSelectionView(NSCoder coder) : base(coder)
		{
		}
	}
}
