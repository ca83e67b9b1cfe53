/*
 * Asks the user which Bitwarden two-factor method to use from those offered, with RecoveryCode
 * removed from the choices, and exposes the choice through CurrentMethod.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Gtk;
using PasswordManagerAccess.Bitwarden.Ui;
using Builder = Gtk.Builder;

namespace Client.Windows;

public class BitwardenChooseTwoFactorMethodWindow : BaseModalDialog
{
	private const int MODEL_COLUMN_NAME = 0;
	private const int MODEL_COLUMN_VALUE = 1;
	
    [Builder.Object] private readonly ComboBox cbMfaMethod = null;
    
    public BitwardenChooseTwoFactorMethodWindow(MfaMethod[] availableMethods) : this(availableMethods,
	    BuilderHelper.CreateBuilder()) { }

	private BitwardenChooseTwoFactorMethodWindow(MfaMethod[] availableMethods, Builder builder) : base(builder.GetRawOwnedObject("BitwardenChooseTwoFactorMethodWindow"))
    {
	    builder.Autoconnect(this);
	
	    BuilderHelper.Translate(this);

	    List<MfaMethod> implementedMethods = new List<MfaMethod>(availableMethods);
	    
	    // List.Remove drops only the first RecoveryCode and does nothing if it is absent.
	    implementedMethods.Remove(MfaMethod.RecoveryCode);
	    
	    cbMfaMethod.PopulateLocalizedFromList(implementedMethods.ToArray(), value => false, new[] { MfaMethod.RecoveryCode });
	    // Starts on the first entry; if nothing is left to choose, CurrentMethod returns
	    // RecoveryCode.
	    cbMfaMethod.Active = 0;
    }
    
    public MfaMethod CurrentMethod
	{
		get
		{
			if (cbMfaMethod.GetActiveIter(out TreeIter iter))
			{
				return (MfaMethod)cbMfaMethod.Model.GetValue(iter, MODEL_COLUMN_VALUE);
			}

			return MfaMethod.RecoveryCode;
		}
	}
}
