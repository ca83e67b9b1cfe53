/*
 * Base ribbon button: builds an image and a wrapping label into a vertical box, lets subclasses
 * wrap that box in their own widget, and adds a menu item that stands in for the button when the
 * toolbar overflows. Whenever the toolbar style changes, the box, label and image are rearranged
 * and the image reloaded at the size the style needs. Text and SvgName keep the button and its
 * proxy item in step.
 */
using System;
using Daldevel.Images;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;

namespace Client.Views.Controls.Ribbon {

	public class RibbonToolButton : ToolItem {
		protected readonly Box buttonBox;
		protected readonly Label label;
		protected readonly Image image;

		protected string svgName;
		protected string text;
		protected MenuItem proxyMenuItem;
		protected Button button;

		public RibbonToolButton(string svgName, string label) {
			this.VisibleHorizontal = true;
			this.Homogeneous = false;
			this.svgName = svgName;

			// Long labels get a wider box: a 35-character label starts 15 characters wide and a
			// 20-character one 10, each wrapping by word over at most three lines.
			this.label = new Label(this.text = label) {
				Visible = true, 
				Sensitive = true, 
				Wrap = true, 
				LineWrapMode = Pango.WrapMode.Word, 
				WidthChars = (label.Length > 30) ? 15 : 10, 
				MaxWidthChars = 15, 
				Lines = 3, 
				Justify = Justification.Center, 
				Valign = Align.Start
			};
			
			// Shown only in the icons-only style, where the label is hidden.
			TooltipText = label;

			this.image = new Image(ImageResources.GetRibbonLarge(svgName, ImageEffect.Default)) {Visible = true, Sensitive = true};

			this.buttonBox = new Box(Orientation.Vertical, 5) {Visible = true, Sensitive = true};
			this.buttonBox.Add(this.image);
			this.buttonBox.Add(this.label);
			this.buttonBox.ChildSetProperty(this.label, "expand", new GLib.Value(true));
			
			// Order matters: buttonBox must exist before MakeWidget wraps it, and text and svgName
			// must be set before MakeProxyWidget reads them.
			Add(MakeWidget());
			SetProxyMenuItem("", proxyMenuItem = MakeProxyWidget());
		}

		protected override void OnToolbarReconfigured() {
			// The finally block lets the base handler run even if the layout step throws.
			try {
				SetButtonLayoutForToolbarStyle();
			} finally {
				base.OnToolbarReconfigured();
			}
		}

		[GLib.Signal("clicked")]
		public event EventHandler Clicked {
			add {
				button.AddSignalHandler("clicked", value);
			}
			remove {
				button.RemoveSignalHandler("clicked", value);
			}
		}

		public string SvgName {
			get => this.svgName;
			set {
				this.svgName = value;
				SetButtonLayoutForToolbarStyle();

				// Only an image proxy gets the new icon; other proxy kinds keep what they have.
				if (proxyMenuItem is ImageMenuItem item) {
					item.Image = new Image(ImageResources.GetRibbonSmall(value, ImageEffect.Default));
				}
			}
		}

		public string Text {
			get => this.text;

			set {
				this.text = value;
				this.label.Text = value;
				this.proxyMenuItem.Label = value;
			}
		}

		protected virtual Widget MakeWidget() {
			button = new Button { Visible = true, Sensitive = true, Relief = ReliefStyle.None };
			button.Add(this.buttonBox);
			return button;
		}

		protected virtual MenuItem MakeProxyWidget() {
			return new ImageMenuItem(text) { Image = new Image(ImageResources.GetRibbonSmall(this.svgName, ImageEffect.Default))};
		}

		private void SetButtonLayoutForToolbarStyle() {
			switch (ToolbarStyle) {
				case ToolbarStyle.Both: {
					this.buttonBox.Orientation = Orientation.Vertical;

					this.image.Visible = true;
					this.label.Visible = true;
					// The width limit follows the same 30-character rule as the constructor.
					this.label.MaxWidthChars = (this.text.Length > 30) ? 15 : 10;
					this.label.Wrap = true;
					this.label.Justify = Justification.Center;
					this.label.Valign = Align.Start;
					
					HasTooltip = false;
					RedrawLargeImage();
					break;
				}
				case ToolbarStyle.BothHoriz: {
					this.buttonBox.Orientation = Orientation.Horizontal;

					this.image.Visible = true;
					this.label.Visible = true;
					// -1 lifts the width limit, so the label stays on a single line beside the
					// small icon.
					this.label.MaxWidthChars = -1;
					this.label.Wrap = false;
					this.label.Justify = Justification.Left;
					this.label.Valign = Align.Fill;

					HasTooltip = false;
					RedrawSmallImage();
					break;
				}
				case ToolbarStyle.Icons: {
					this.image.Visible = true;
					this.label.Visible = false;
					HasTooltip = true;
					RedrawLargeImage();
					break;
				}
				case ToolbarStyle.Text: {
					this.image.Visible = false;
					this.label.Visible = true;
					this.label.Justify = Justification.Center;
					this.label.Valign = Align.Fill;
					
					HasTooltip = false;
					break;
				}
			}
		}

		private void RedrawSmallImage() {
			// The reload is skipped when the image widget's name already contains "Small".
			if (this.image.Name.Contains("Small", StringComparison.Ordinal))
				return;

			this.image.Pixbuf = ImageResources.GetRibbonSmall(this.svgName, ImageEffect.Default);
		}

		private void RedrawLargeImage() {
			if (this.image.Name.Contains("Large", StringComparison.Ordinal))
				return;

			this.image.Pixbuf = ImageResources.GetRibbonLarge(this.svgName, ImageEffect.Default);
		}
	}
}
