/*
 * Edits an iteration count through a spin button in a modal dialog, exposed as the Iterations
 * property.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Gtk;

namespace Client.Windows
{
	public class AdvancedApplicationPasswordWindow : BaseModalDialog
	{
		[Builder.Object] private readonly SpinButton numIterations = null;

		public AdvancedApplicationPasswordWindow() : this(BuilderHelper.CreateBuilder())
		{
		}

		private AdvancedApplicationPasswordWindow(Builder builder) : base(builder.GetRawOwnedObject("AdvancedApplicationPasswordWindow"))
		{
			builder.Autoconnect((object)this);
			BuilderHelper.Translate(this);
		}

		public int Iterations {
			get => numIterations.ValueAsInt;
			set {
				// A value outside the spin button's range is ignored and the current value is
				// kept, rather than clamped to the range.
				if (value < numIterations.Adjustment.Lower || value > numIterations.Adjustment.Upper)
					return;
				numIterations.Value = value;
			}
		}
	}
}
