/*
 * A view with two small square buttons for picking a port. The first button shows the current
 * port, or a "default" label when the port equals DefaultPort, and toggles a semitransient popover
 * where the port can be edited. The second button asks UIService.GeneratePort for a port. Port is
 * published under the key "port". Bind sends every "enabled…" binding to both buttons and also
 * registers the "port" binding with a TwoWayBindingObserver. When the popover closes without being
 * cancelled, its delegate copies the popover controller's port into Port. Every constructor runs
 * CommonConstructor, which builds the buttons, the popover and the layout.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;
using CoreText;
using ImageIO;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Core;

namespace Client.Controls
{
	/// <remarks>
	/// All bindings needs to be given to the view as the port selection itself depends
	/// on the whole content view.
	/// </remarks>
	[Register("PortSelectorView")]
	public class PortSelectorView : NSView
	{
		/// <summary>
		/// Used as the binding name and the observer key. It must match the Export name on Port, or
		/// the binding would target a key this view does not publish.
		/// </summary>
		private const string CurrentPortBinding = "port";

		#region Members

		private readonly NSPopover popover = new NSPopover();
		private readonly PortSelectionViewController popoverViewController = new PortSelectionViewController();
		private readonly NSButton defaultPortButton = new NSButton();
		private readonly NSButton portGeneratorButton = new NSButton();
		private int port;
		private int defaultPort;
		/// <summary>
		/// A value of -1 means no separate label. In that case the tooltips show DefaultPort
		/// instead, so DefaultPort 3389 with label -1 shows 3389, and label 5900 shows 5900.
		/// </summary>
		private int defaultPortLabel = -1;
		private TwoWayBindingObserver twoWayBindingObserver;

		private IWindow portGeneratorParentWindow;

		#endregion

		#region Constructors

		[Export("port")]
		public int Port
		{
			get
			{
				return this.port;
			}
			// The WillChangeValue/DidChangeValue pair sends the key-value notifications by hand.
			// The button title is refreshed before observers are told of the change.
			set
			{
				//Must be notified explicitly
				this.WillChangeValue(@"port");
				this.port = value;
				this.UpdateFromBindings();
				this.DidChangeValue(@"port");
			}
		}

		public int DefaultPort
		{
			get
			{
				return this.defaultPort;
			}
			// The button title is recomputed because it depends on comparing Port with
			// DefaultPort. This setter raises no change notification.
			set
			{
				this.defaultPort = value;
				defaultPortButton.ToolTip = string.Format(UIResources.lblDefaultPortX, DefaultPortLabel <= -1 ? DefaultPort : DefaultPortLabel);
				this.UpdateFromBindings();
			}
		}

		public int DefaultPortLabel
		{
			get
			{
				return this.defaultPortLabel;
			}
			// The title never shows the label, so only the tooltip needs refreshing here.
			set
			{
				this.defaultPortLabel = value;
				defaultPortButton.ToolTip = string.Format(UIResources.lblDefaultPortX, DefaultPortLabel > -1 ? DefaultPortLabel : DefaultPort);
			}
		}

		/// <summary>
		/// Passed to UIService.GeneratePort as the parent for whatever it shows. CommonConstructor
		/// starts it as null.
		/// </summary>
		public IWindow PortGeneratorParentWindow
		{
			get
			{
				return this.portGeneratorParentWindow;
			}
			set
			{
				this.portGeneratorParentWindow = value;
			}
		}

		public PortSelectorView(CGRect frameRect) : base(frameRect)
		{
			CommonConstructor();
		}

		public PortSelectorView()
		{
			CommonConstructor();
		}

		public PortSelectorView(IntPtr handle) : base(handle)
		{
			CommonConstructor();
		}

		public PortSelectorView(NSObjectFlag t) : base(t)
		{
			CommonConstructor();
		}

		public PortSelectorView(NSCoder coder) : base(coder)
		{
			CommonConstructor();
		}

		#endregion

		#region Bindings

		[Obsolete]
		public override void Bind(string binding, NSObject observable, string keyPath, NSDictionary options)
		{
			// Any binding whose name starts with "enabled" goes to both buttons instead of this
			// view.
			if (binding.StartsWith("enabled"))
			{
				defaultPortButton.Bind(binding, observable, keyPath, options);
				portGeneratorButton.Bind(binding, observable, keyPath, options);
				return;
			}
			else if (string.Equals(binding, CurrentPortBinding))
			{
				// Binds on the base view first, then registers the bound object's key path with
				// the observer under "port".
				base.Bind(CurrentPortBinding, observable, keyPath, options);
				twoWayBindingObserver.AddObserver(CurrentPortBinding, keyPath, observable);
				return;
			}
			base.Bind(binding, observable, keyPath, options);
		}

		[Obsolete]
		public override void Unbind(string binding)
		{
			if (string.Equals(binding, CurrentPortBinding))
			{
				base.Unbind(binding);
				twoWayBindingObserver.RemoveObserver(binding);
				return;
			}
			base.Unbind(binding);
		}

		protected override void Dispose(bool disposing)
		{
			// Clears the observer's registrations before the native view goes away.
			twoWayBindingObserver.Clear();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Drops the constraints placing the two buttons and adds them again.
		/// </summary>
		public void ReinitializeConstraints()
		{
			// Removes every constraint held by this view, not only the ones AddButtonConstraints
			// made, before adding the button layout again.
			RemoveConstraints(Constraints);
			defaultPortButton.RemoveConstraints(defaultPortButton.Constraints);
			portGeneratorButton.RemoveConstraints(portGeneratorButton.Constraints);
			AddButtonConstraints();
		}

		#endregion

		#region Private methods

		private void CommonConstructor()
		{
			// Must exist before any Bind or Unbind call, since both use it.
			this.twoWayBindingObserver = new TwoWayBindingObserver(this);
			this.PortGeneratorParentWindow = null;

			defaultPortButton.TranslatesAutoresizingMaskIntoConstraints = false;
			defaultPortButton.BezelStyle = NSBezelStyle.SmallSquare;
			defaultPortButton.SetButtonType(NSButtonType.MomentaryPushIn);
			defaultPortButton.Title = UIResources.butDefault;
			defaultPortButton.Activated += DefaultPortButton_Activated;

			portGeneratorButton.BezelStyle = NSBezelStyle.SmallSquare;
			portGeneratorButton.TranslatesAutoresizingMaskIntoConstraints = false;
			portGeneratorButton.SetButtonType(NSButtonType.MomentaryPushIn);
			portGeneratorButton.Image = Daldevel.RemoteDesktopManager.Properties.Resources.PortGeneratorTemplate;
			portGeneratorButton.Activated += portGeneratorButton_Activated;
			portGeneratorButton.ToolTip = UIResources.mnuPortGenerator;

			this.popover.ContentViewController = this.popoverViewController;
			// Lets the popover's controller close the popover through this view.
			this.popoverViewController.Close = this.Close;
			this.popover.Delegate = new PortSelectorPopoverDelegate(this);
			// Sizes the popover from the controller's view frame, which requires that view to load
			// here.
			this.popover.ContentSize = popover.ContentViewController.View.Frame.Size;
			this.popover.Animates = true;
			this.popover.Behavior = NSPopoverBehavior.Semitransient;

			AddSubview(defaultPortButton);
			AddSubview(portGeneratorButton);

			AddButtonConstraints();
		}

		private void AddButtonConstraints()
		{
			// The default button is pinned to the left and top edges. The generator button sits 8
			// points to its right and is pinned to the right edge, so the default button takes the
			// rest of the width. For example, a 120-point-wide view gives 120 − 8 − 22 = 90
			// points.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(this.defaultPortButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(this.defaultPortButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(this.portGeneratorButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.defaultPortButton, NSLayoutAttribute.Right, 1, 8),
				NSLayoutConstraint.Create(this.portGeneratorButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(this.portGeneratorButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
			});

			this.defaultPortButton.AddConstraint(NSLayoutConstraint.Create(this.defaultPortButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 22));
			this.portGeneratorButton.AddConstraints(new[]
			{
					NSLayoutConstraint.Create(this.portGeneratorButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 22),
					NSLayoutConstraint.Create(this.portGeneratorButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 22),
			});
		}

		private void UpdateFromBindings()
		{
			// For example, Port 3390 with DefaultPort 3389 shows "3390", while Port 3389 shows the
			// default label.
			if (Port != DefaultPort)
			{
				this.defaultPortButton.Title = Port.ToString();
			}
			else
			{
				this.defaultPortButton.Title = UIResources.lblDefault;
			}
		}

		private void portGeneratorButton_Activated(object sender, EventArgs e)
		{
			// The current port goes in a one-element array. A result of -1 means no port was
			// produced, and Port is left unchanged.
			var tmpPort = UIService.GeneratePort(new[] { this.port }, this.PortGeneratorParentWindow);
			if (tmpPort != -1)
			{
				this.Port = tmpPort;
				this.UpdateFromBindings();
			}
		}

		/// <summary>
		/// A second click closes an open popover instead of reopening it. Otherwise the controller
		/// is reset and filled with the current values before the popover is shown on the button's
		/// MaxYEdge.
		/// </summary>
		private void DefaultPortButton_Activated(object sender, EventArgs e)
		{
			if (popover.Shown)
			{
				this.popover.Close();
				return;
			}

			popoverViewController.Reset();
			popoverViewController.Port = this.port;
			popoverViewController.DefaultPort = this.DefaultPort;
			popoverViewController.DefaultPortLabel = this.DefaultPortLabel;
			popover.Show(this.defaultPortButton.Bounds, this.defaultPortButton, NSRectEdge.MaxYEdge);
		}

		private void Close(object sender, EventArgs e)
		{
			if (this.popover != null)
			{
				this.popover.Close();
			}
		}

		#endregion

		#region Popover Delegate class

		private class PortSelectorPopoverDelegate : NSPopoverDelegate
		{
			private readonly PortSelectorView control;

			public PortSelectorPopoverDelegate(PortSelectorView control)
			{
				this.control = control;
			}

			/// <summary>
			/// A cancelled popover discards its edits. Otherwise assigning Port raises the "port"
			/// notifications and updates the title.
			/// </summary>
			public override void DidClose(NSNotification notification)
			{
				if (this.control.popoverViewController.Canceled)
				{
					return;
				}

				this.control.Port = this.control.popoverViewController.Port;
			}
		}

		#endregion
	}
}
