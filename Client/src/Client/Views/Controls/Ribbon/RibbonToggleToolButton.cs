/*
 * Provides a ribbon button that stays pressed or released, built from a ToggleButton around the
 * shared image-and-label box. Toggled and Active go straight to that button.
 */
using System;
using Gtk;

namespace Client.Views.Controls.Ribbon
{
	public class RibbonToggleToolButton : RibbonToolButton
	{
		private ToggleButton toggleButton;

		public RibbonToggleToolButton(string svgName, string label) : base(svgName, label) { }

		[GLib.Signal("toggled")]
		public event EventHandler Toggled
		{
			add => this.toggleButton.AddSignalHandler("toggled", value);
			remove => this.toggleButton.RemoveSignalHandler("toggled", value);
		}

		public bool Active
		{
			get => this.toggleButton.Active;
			set => this.toggleButton.Active = value;
		}

		protected override Widget MakeWidget()
		{
			this.toggleButton = new ToggleButton
			{
				Visible = true,
				Sensitive = true,
				Relief = ReliefStyle.None,
			};

			this.toggleButton.Add(this.buttonBox);

			return toggleButton;
		}

		/// <summary>
		/// A CheckMenuItem is not an ImageMenuItem, so changing SvgName leaves this overflow item
		/// without an image.
		/// </summary>
		protected override MenuItem MakeProxyWidget() => new CheckMenuItem(this.text);
	}
}
