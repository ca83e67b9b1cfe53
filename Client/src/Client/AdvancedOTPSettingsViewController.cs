/*
 * Edits three advanced one-time-password options (time step, code size and hash algorithm) in a
 * small grid of controls that is built in code and tied to this controller through Cocoa bindings.
 * LoadView builds the grid and sizes the view to fit it. Each control reads and writes an exported
 * key-value property, and the setters send WillChangeValue/DidChangeValue so that every control
 * bound to the same key refreshes. The two pop-ups list cached enum entries and hand the chosen
 * entry to write-only setters that fall back to a default on bad input.
 */
using System;
using System.Reflection;

using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.UIGrid;

using Client;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using DRDM = Daldevel.RemoteDesktopManager;
using DRDMBUSINESS = Daldevel.RemoteDesktopManager.Business;
using DRDMKERNEL = Daldevel.RemoteDesktopManager.Kernel;
using DRDMPROPERTIES = Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

namespace Client
{
    public class AdvancedOTPSettingsViewController : BaseViewController
	{
		/// <summary>
		/// Entry lists for the two pop-ups are built on first read and then reused, so each binding
		/// keeps getting the same array.
		/// </summary>
		private NSArray availableCodeSizes;
		private NSArray availableHashAlgorithms;
		private int timeStep;

		public AdvancedOTPSettingsViewController(ConnectionEngine engine)
			: base(engine)
		{
		}

		[Export("availableCodeSizes")]
		public NSArray AvailableCodeSizes
		{
			get
			{
				if (availableCodeSizes == null)
				{
					availableCodeSizes = UIHelper.GetEnumValues<OTPCodeSize>();
				}
				
				return availableCodeSizes;
			}
		}
		
		[Export("availableHashAlgorithms")]
		public NSArray AvailableHashAlgorithms
		{
			get
			{
				if (availableHashAlgorithms == null)
				{
					availableHashAlgorithms = UIHelper.GetEnumValues<OTPHashAlgorithm>();
				}
				
				return availableHashAlgorithms;
			}
		}

		/// <summary>
		/// Plain value that is set only through CodeSizeValue; it sends no change notifications of
		/// its own.
		/// </summary>
		public OTPCodeSize CodeSize { get; set; }

		/// <summary>
		/// Target of the code-size pop-up's selectedObject binding. A null entry, or one whose
		/// Value is not a defined OTPCodeSize member, stores Minimal instead of casting an unknown
		/// number into the enum.
		/// </summary>
		[Export("codeSize")]
		public EnumValueModel CodeSizeValue
		{
			set
			{
				WillChangeValue("codeSize");
				if (value == null || !Enum.IsDefined(typeof(OTPCodeSize), value.Value))
				{
					CodeSize = OTPCodeSize.Minimal;
				}
				else
				{
					CodeSize = (OTPCodeSize)value.Value;
				}
				DidChangeValue("codeSize");
			}
		}

		public OTPHashAlgorithm HashAlgorithm { get; set; } 
		
		/// <summary>
		/// Follows the same rule as CodeSizeValue, with Sha1 as the fallback.
		/// </summary>
		[Export("hashAlgorithm")]
		public EnumValueModel HashAlgorithmValue
		{
			set
			{
				WillChangeValue("hashAlgorithm");
				if (value == null || !Enum.IsDefined(typeof(OTPHashAlgorithm), value.Value))
				{
					HashAlgorithm = OTPHashAlgorithm.Sha1;
				}
				else
				{
					HashAlgorithm = (OTPHashAlgorithm)value.Value;
				}
				DidChangeValue("hashAlgorithm");
			}
		}
		
		/// <summary>
		/// Both the numeric text field and the stepper bind to this key, so a change from either
		/// one passes through the setter and the notifications update the other.
		/// </summary>
		[Export("timeStep")]
		public int TimeStep
		{
			get { return timeStep; }
			set
			{
				WillChangeValue("timeStep");
				timeStep = value;
				DidChangeValue("timeStep");
			}
		}

		public override void LoadView()
        {
            base.LoadView();
			
			UIGrid grid = BuildUIGrid();
			grid.EmbedUnder(View, null, null);
			
			// The view's preferred size is set to the grid's minimum size, so it asks for exactly
			// the room its rows need.
			CGSize size = grid.GetMinimumSize(false, false);
			View.PreferredSize = new CGSize(size.Width, size.Height);
        }
		
		private UIGrid BuildUIGrid()
		{
			BindingOptions bind_options = new BindingOptions { ContinuouslyUpdatesValue = true };
			
			UIGrid g = new UIGrid(Class.Name);

			UIBox b1 = g.CreateBox(false);

			// TIME STEP
			UINumFieldCell c1 = new UINumFieldCell(70, 15, 999999) { RightPadding = 1 };
			// ContinuouslyUpdatesValue pushes each keystroke into TimeStep, so the stepper follows
			// the text while it is being typed.
			c1.NativeTextField.Bind("value", this, "self.timeStep", new BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });

			UIStepperCell c2 = new UIStepperCell(15, 999999);
			c2.NativeStepper.Bind("value", this, "self.timeStep", null);
			UILabelCell c3 = new UILabelCell(DRDMPROPERTIES.UIResources.lblSeconds, false) { NativeLabel = { Alignment = NSTextAlignment.Left } };
			
			b1.CreateStandardRow(new UICell[] { new UILabelCell(DRDMPROPERTIES.UIResources.lblTimeStep, 250, true), c1, c2, c3 });

			// CODE SIZE
			UIPopUpButtonCell c7 = new UIPopUpButtonCell(300);
            c7.NativeButton.Bind("content", this, "self.availableCodeSizes", null);

			// Menu titles come from each entry's text key, while selectedObject hands the entry
			// object itself to the codeSize setter.
			c7.NativeButton.Bind("contentValues", this, "self.availableCodeSizes.text", null);
			c7.NativeButton.Bind("selectedObject", this, "self.codeSize", null);

			b1.CreateStandardRow(new UICell[] { new UILabelCell(DRDMPROPERTIES.UIResources.lblCodeSize, 250, true), c7 });

			// HASH ALGORITHM
			UIPopUpButtonCell c9 = new UIPopUpButtonCell(300);
            c9.NativeButton.Bind("content", this, "self.availableHashAlgorithms", null);

            c9.NativeButton.Bind("contentValues", this, "self.availableHashAlgorithms.text", null);
            c9.NativeButton.Bind("selectedObject", this, "self.hashAlgorithm", null);

            b1.CreateStandardRow(new UICell[] { new UILabelCell(DRDMPROPERTIES.UIResources.lblHashAlgorithm, 250, true), c9 });

			g.EmbedUnder(View, null, null);
			
			return g;
		}

		/// <summary>
		/// Returns true when an entry's numeric Value equals the current CodeSize cast to int; cmc
		/// does the same check against HashAlgorithm.
		/// </summary>
		bool cmb(EnumValueModel val)
		{
			return val.Value == (int)CodeSize;
		}

		bool cmc(EnumValueModel val)
		{
			return val.Value == (int)HashAlgorithm;
		}
	}
}
