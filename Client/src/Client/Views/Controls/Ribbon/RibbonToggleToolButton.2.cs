/*
 * A ribbon button that stays pressed or released, wrapping the shared icon-and-label box in a
 * ToggleButton whose toggled signal and Active state it passes through, with a check item as its
 * overflow proxy.
 */
using System;
using Gtk;

namespace Client.Views.Controls.Ribbon {

	public class RibbonToggleToolButton : RibbonToolButton {
		public RibbonToggleToolButton(string svgName, string label) : base(svgName, label) {
		}

		[GLib.Signal("toggled")]
		public event EventHandler Toggled {
			add {
				toggleButton.AddSignalHandler("toggled", value);
			}
			remove {
				toggleButton.RemoveSignalHandler("toggled", value);
			}
		}

		public bool Active {
			get => toggleButton.Active;
			set => toggleButton.Active = value;
		}
		
		protected override Widget MakeWidget() {
			toggleButton = new ToggleButton { Visible = true, Sensitive = true, Relief = ReliefStyle.None };
			toggleButton.Add(buttonBox);
			return toggleButton;
		}

		protected override MenuItem MakeProxyWidget() {
			// A CheckMenuItem is not an ImageMenuItem, so setting SvgName leaves this item
			// unchanged.
			return new CheckMenuItem(text);
		}

		private ToggleButton toggleButton;
	}
}
