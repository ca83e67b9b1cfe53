/*
 * Popover content for renaming a tab. LoadView builds a single centered text field bound
 * continuously to the exported name key, and the name setter widens the popover to fit the text as
 * the user types. A nested text field delegate closes the popover on Escape or Return, and only
 * Return marks the edit as accepted. The caller can therefore check Canceled and read Name after
 * the popover closes.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	public class RenameTabViewController : BaseViewController
	{
		#region Private Fields
		/// <summary>
		/// Minimum panel width; names narrower than this never shrink the panel.
		/// </summary>
		private const float PanelWidth = 150.0f;

		private NSPopover _popover;
		private string NameInternal;
		private readonly string _initialName;
		private NSTextField _textField;
		/// <summary>
		/// Starts true and only Return sets it false, so closing the popover any other way counts
		/// as cancelled.
		/// </summary>
		private bool _canceled = true;
		
		#endregion
		#region Constructor(s)

		public RenameTabViewController(NSPopover popover, string name = "") 
		{
			this._popover = popover;
			this._initialName = name;
		}

		public RenameTabViewController(IntPtr handle) : base(handle)
        {
        }

		public RenameTabViewController(NSCoder coder) : base(coder)
        {
        }

		#endregion
		#region Properties

		public bool Canceled => _canceled;
		
		[Export("name")]
		public string Name
		{
			get { return NameInternal; }
			set
			{
				this.WillChangeValue("name");

				NameInternal = value;
				
				// Width is the text's size in the system font plus 15 points of padding, never
				// below PanelWidth; for example, a 200-point name gives 215, while a 100-point
				// name keeps 150.
				nfloat width = PanelWidth;
				if (!string.IsNullOrEmpty(NameInternal))
				{
					var size = new NSString(NameInternal).StringSize(NSDictionary.FromObjectAndKey(NSFont.SystemFontOfSize(NSFont.SystemFontSize), AppkitConstants.NSFontAttributeName));
					if (size.Width + 15 > PanelWidth)
					{
						width = size.Width + 15;
					}
				}

				// _textField is created in LoadView, so this step relies on the view having been
				// loaded. The size changes only when the width differs: once the view is shown,
				// the popover's content size changes; before that, the view's frame does.
				if (_textField.Frame.Width != width)
				{
					var newSize = new CGSize(width, View.Frame.Size.Height);
					if (View.Superview != null)
					{
						_popover.ContentSize = newSize;
					}
					else
					{
						View.SetFrameSize(newSize);
					}
				}
				
				this.DidChangeValue("name");
			}
		}
		#endregion

		#region Override Methods

		public override void LoadView()
		{
			// 150 by 22 points to start; the text field takes the same frame and resizes with the
			// view.
			View = new BaseView(new CGRect(0, 0, PanelWidth, 22));
			View.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;

			this._textField = new NSTextField(this.View.Frame) 
			{ 
				Delegate = new TextFieldDelegate(this),
				AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin,
				Alignment = NSTextAlignment.Center,
				FocusRingType = NSFocusRingType.None
			};
			this._textField.Cell.LineBreakMode = NSLineBreakMode.Clipping;
			this.View.AddSubview(this._textField);

			// Continuous updates send every keystroke to Name, so the popover resizes while
			// typing.
			this._textField.Bind(nameof(NSTextField.Value).ToNSString(), this, "name", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			// Passes the initial name through the setter so the first width is already fitted; a
			// null name becomes an empty string.
			this.Name = StringUtils.NullToEmpty(this._initialName);
		}

		private class TextFieldDelegate : NSTextFieldDelegate
        {
            private readonly RenameTabViewController _renameTabViewController;
            public TextFieldDelegate(RenameTabViewController renameTabViewController)
            {
                this._renameTabViewController = renameTabViewController;
            }

			/// <summary>
			/// Returns true for the two handled commands so the text field does not also process
			/// them; any other command returns false and gets default handling.
			/// </summary>
			public override bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
			{
				if (commandSelector.Name == "cancelOperation:")
				{
					_renameTabViewController._popover.Close();
					return true;
				}
				else if (commandSelector.Name == "insertNewline:")
				{
					_renameTabViewController._canceled = false;
					_renameTabViewController._popover.Close();
					return true;
				}
				return false;
			}
		}
		#endregion
	}
}
