/*
 * Builds the base ribbon button: a vertical box with a large icon over a label of up to three
 * wrapped lines, placed inside the widget that MakeWidget returns, plus an overflow proxy menu
 * item from MakeProxyWidget. Both factories are virtual and run inside the constructor, so
 * overrides run before the subclass constructor body and may rely only on fields set here. When
 * the toolbar style changes, the box orientation, label wrapping, tooltip and icon size are
 * switched to match.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Pango;
using Application = Gtk.Application;
using Toolbar = Gtk.Toolbar;
using Window = Gtk.Window;

namespace Client.Views.Controls.Ribbon
{
	public class RibbonToolButton : ToolItem
	{
		protected readonly Box buttonBox;
		protected readonly Label label;
		protected readonly Image image;

		protected string svgName;
		protected string text;

		protected MenuItem proxyMenuItem;
		protected Button button;

		public RibbonToolButton(string svgName, string label)
		{
			this.VisibleHorizontal = true;
			this.Homogeneous = false;

			this.svgName = svgName;
			// The text is stored before the factories run. A label longer than 30 characters asks
			// for 15 characters of width instead of 10, so a 35-character label gets 15 and needs
			// fewer wrapped lines.
			this.label = new Label(this.text = label)
			{
				Visible = true,
				Sensitive = true,
				Wrap = true,
				LineWrapMode = Pango.WrapMode.Word,
				WidthChars = label.Length > 30 ? 15 : 10,
				MaxWidthChars = 15,
				Lines = 3,
				Justify = Justification.Center,
				Valign = Align.Start,
			};
			this.TooltipText = label;
			this.image = new Image(ImageResources.GetRibbonLarge(svgName))
			{
				Visible = true,
				Sensitive = true,
			};
			this.buttonBox = new Box(Orientation.Vertical, 5)
			{
				Visible = true,
				Sensitive = true,
			};
			this.buttonBox.Add(this.image);
			this.buttonBox.Add(this.label);
			// Gives the label the box's spare space, while Valign Start keeps its text at the top.
			this.buttonBox.ChildSetProperty(this.label, "expand", new GLib.Value(true));
			this.Add(this.MakeWidget());
			// The proxy is registered with an empty id, and the toolbar shows it in its overflow
			// menu when the button does not fit.
			this.SetProxyMenuItem("", this.proxyMenuItem = this.MakeProxyWidget());
		}

		[GLib.Signal("clicked")]
		public event EventHandler Clicked
		{
			// Forwards to the signal of the Button built by the base MakeWidget.
			add => this.button.AddSignalHandler("clicked", value);
			remove => this.button.RemoveSignalHandler("clicked", value);
		}

		public string SvgName
		{
			get => svgName;
			set
			{
				this.svgName = value;
				// Reapplies the layout, which reloads the image at the size the current toolbar
				// style needs.
				SetButtonLayoutForToolbarStyle();
				if (this.proxyMenuItem is ImageMenuItem proxy2)
				{
					proxy2.Image = new Image(ImageResources.GetRibbonSmall(value));
				}
			}
		}

		public string Text
		{
			get => text;
			set
			{
				this.text = value;
				this.label.Text = value;
				this.proxyMenuItem.Label = value;
			}
		}

		protected override void OnToolbarReconfigured()
		{
			// The finally block runs the base handler even when the relayout throws.
			try
			{
				this.SetButtonLayoutForToolbarStyle();
			}
			finally
			{
				base.OnToolbarReconfigured();
			}
		}

		protected virtual Widget MakeWidget()
		{
			this.button = new Button
			{
				Visible = true,
				Sensitive = true,
				Relief = ReliefStyle.None,
			};

			this.button.Add(this.buttonBox);

			return button;
		}

		protected virtual MenuItem MakeProxyWidget() =>
			new ImageMenuItem(this.text)
			{
				Image = new Image(ImageResources.GetRibbonSmall(this.svgName)),
			};

		private void SetButtonLayoutForToolbarStyle()
		{
			switch (this.ToolbarStyle)
			{
				case ToolbarStyle.Both:
					this.buttonBox.Orientation = Orientation.Vertical;
					this.image.Visible = true;
					this.label.Visible = true;
					this.label.MaxWidthChars = this.text.Length > 30 ? 15 : 10;
					this.label.Wrap = true;
					this.label.Justify = Justification.Center;
					this.label.Valign = Align.Start;
					this.HasTooltip = false;
					RedrawLargeImage();
					break;
				case ToolbarStyle.BothHoriz:
					this.buttonBox.Orientation = Orientation.Horizontal;
					this.image.Visible = true;
					this.label.Visible = true;
					// A value of -1 removes the width limit, so the single unwrapped line keeps
					// its full text.
					this.label.MaxWidthChars = -1;
					this.label.Wrap = false;
					this.label.Justify = Justification.Left;
					this.label.Valign = Align.Fill;
					this.HasTooltip = false;
					RedrawSmallImage();
					break;
				// The Icons and Text styles leave the box orientation as the previous style set
				// it. Icons turns the tooltip on because the label is hidden.
				case ToolbarStyle.Icons:
					this.image.Visible = true;
					this.label.Visible = false;
					this.HasTooltip = true;
					RedrawLargeImage();
					break;
				case ToolbarStyle.Text:
					this.image.Visible = false;
					this.label.Visible = true;
					this.label.Justify = Justification.Center;
					this.label.Valign = Align.Fill;
					this.HasTooltip = false;
					break;
			}
		}

		private void RedrawSmallImage()
		{
			// Skips reloading when the image widget's name already contains Small.
			if (this.image.Name.Contains("Small", StringComparison.Ordinal))
			{
				return;
			}

			this.image.Pixbuf = ImageResources.GetRibbonSmall(this.svgName);
		}

		private void RedrawLargeImage()
		{
			if (this.image.Name.Contains("Large", StringComparison.Ordinal))
			{
				return;
			}

			this.image.Pixbuf = ImageResources.GetRibbonLarge(this.svgName);
		}
	}
}
