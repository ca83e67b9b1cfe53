#pragma warning disable 0169

using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Properties;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Info = Daldevel.RemoteDesktopManager.BuildInfo;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsKeyPairsViewController")]
	public class AwsKeyPairsViewController : Client.BaseViewController
	{
		EmbeddedAwsViewController parent;

		NSAwsKeyPairInfo[] keyPairInfos;

		public AwsKeyPairsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsKeyPairsViewController (NSCoder coder) : base (coder)
		{
		}

		public AwsKeyPairsViewController (EmbeddedAwsViewController parent) : base ("AwsKeyPairsViewController", NSBundle.MainBundle)
		{
			this.parent = parent;
		}

		[Outlet]
		AppKit.NSArrayController acKeyPairs { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acKeyPairs != null) {
				acKeyPairs.Dispose ();
				acKeyPairs = null;
			}
		}

		public KeyPairInfo CurrentKeyPair {
			get {
				if (acKeyPairs.SelectedObjects == null) {
					return null;
				}

				if (acKeyPairs.SelectedObjects.Length == 0) {
					return null;
				}

				if (!(acKeyPairs.SelectedObjects[0] is NSAwsKeyPairInfo proxy))
					return null;

				return proxy.AwsKeyPair;
			}
		}

		public new AwsKeyPairsView View {
			get {
				return (AwsKeyPairsView)base.View;
			}
		}

		[Export ("keyPairsTableView")]
		NSAwsKeyPairInfo[] keyPairsTableView {
			get {
				return keyPairInfos;
			}
			set {
				WillChangeValue ("keyPairsTableView");
				keyPairInfos = value;
				DidChangeValue ("keyPairsTableView");
			}
		}

		public void LoadDataInControls (List<KeyPairInfo> keyPairs)
		{
			if (keyPairs == null) {
				ResetControlsStates ();
				return;
			}

			if (keyPairs.Count == 0) {
				ResetControlsStates ();
				keyPairsTableView = new NSAwsKeyPairInfo[0];
				return;
			}

			var selectedKeyPair = this.CurrentKeyPair;
			string currentKeyPairName = null;

			if (selectedKeyPair != null)
				currentKeyPairName = selectedKeyPair.KeyName;

			keyPairsTableView = keyPairs.Select (p => new NSAwsKeyPairInfo (p)).ToArray ();

			if (keyPairsTableView != null)
				this.acKeyPairs.SelectedObjects = keyPairsTableView.Where (p => p.KeyName == currentKeyPairName).ToArray ();
		}

		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selectedObjects") {
				KeyPairCollectionObserver ();
			} else {
				base.ObserveValue (keyPath, ofObject, change, context);
			}
		}

		public override void ViewDidLoad ()
		{
			this.acKeyPairs.AddObserver (this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override bool Release ()
		{
			if (!base.Release ())
				return false;

			this.acKeyPairs.RemoveObserver (this, "selectedObjects", IntPtr.Zero);

			return true;
		}

		private EmbeddedAwsViewController.AwsActionState ComputeActionStates ()
		{
			return new EmbeddedAwsViewController.AwsActionState
			{
				SecurityKeyPairCanCreate = false
			};
		}

		void KeyPairCollectionObserver ()
		{
			ResetControlsStates ();
		}

		private void ResetControlsStates ()
		{
			this.parent.SetControlStatesDeep (this.ComputeActionStates ());
		}

		private class NSAwsKeyPairInfo : NSObject
		{
			public NSAwsKeyPairInfo (KeyPairInfo awsKeyPair)
			{
				this.AwsKeyPair = awsKeyPair;
			}

			public KeyPairInfo AwsKeyPair { get; set; }

			[Export ("keyFingerprint")]
			public string KeyFingerprint {
				get {
					return AwsKeyPair.KeyFingerprint;
				}
			}

			[Export ("keyName")]
			public string KeyName {
				get {
					return AwsKeyPair.KeyName;
				}
			}
		}
	}
}
