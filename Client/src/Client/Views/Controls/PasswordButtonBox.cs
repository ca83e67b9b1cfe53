/*
 * Holds the optional buttons shown beside a password entry: reveal, password generator and
 * password history. One constructor wraps native widgets that already exist, given as raw
 * pointers, and creates only the buttons whose pointer is supplied. The other builds new flat
 * buttons, adds them to the box in that order and shows them. Buttons that are absent stay null,
 * which the Has properties report.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Controls;

public class PasswordbuttonBox : Box
{
    public PasswordVisibilityButton ButVisibility { get; }
    public Button ButPasswordGenerator { get; }
    public Button ButPasswordHistory { get; }

    /// <summary>
    /// A null pointer leaves the matching property null. Wrapped buttons are only given their icon
    /// and tooltip here; this constructor does not add them to the box.
    /// </summary>
    public PasswordbuttonBox(IntPtr raw, IntPtr? rawRevealPassword = null, IntPtr? rawPasswordGenerator = null, IntPtr? rawPasswordHistory = null) : base(raw)
    {
        if (rawRevealPassword != null)
        {
            ButVisibility = new PasswordVisibilityButton(rawRevealPassword.Value);
        }
        if (rawPasswordGenerator != null)
        {
            ButPasswordGenerator = new Button(rawPasswordGenerator.Value);
            ButPasswordGenerator.Image = new Image();
            ((Image)ButPasswordGenerator.Image).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.PasswordGenerator);
            ButPasswordGenerator.TooltipText = UIResources.lblPasswordGenerator;
        }
        if (rawPasswordHistory != null)
        {
            ButPasswordHistory = new Button(rawPasswordHistory.Value);
            ButPasswordHistory.Image = new Image();
            ((Image)ButPasswordHistory.Image).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.PasswordHistory);
            ButPasswordHistory.TooltipText = UIResources.lblPasswordHistory;
        }
    }

    /// <summary>
    /// ShowAll is needed because GTK widgets created in code start hidden; without it the buttons
    /// just added would not appear.
    /// </summary>
    public PasswordbuttonBox(IntPtr raw, bool hasRevealPassword, bool hasPasswordGenerator = false, bool hasPasswordHistory = false) : base(raw)
    {
        if (hasRevealPassword)
        {
            ButVisibility = new PasswordVisibilityButton();
            Add(ButVisibility);
        }
        if (hasPasswordGenerator)
        {
            ButPasswordGenerator = new Button { Relief = ReliefStyle.None };
            ButPasswordGenerator.Image = new Image();
            ((Image)ButPasswordGenerator.Image).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.PasswordGenerator);
            ButPasswordGenerator.TooltipText = UIResources.lblPasswordGenerator;
            Add(ButPasswordGenerator);
        }
        if (hasPasswordHistory)
        {
            ButPasswordHistory = new Button { Relief = ReliefStyle.None };
            ButPasswordHistory.Image = new Image();
            ((Image)ButPasswordHistory.Image).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.PasswordHistory);
            ButPasswordHistory.TooltipText = UIResources.lblPasswordHistory;
            Add(ButPasswordHistory);
        }
        ShowAll();
    }

    public bool HasPasswordGeneratorButton
    {
        get { return ButPasswordGenerator != null; }
    }

    public bool HasPasswordHistoryButton
    {
        get { return ButPasswordHistory != null; }
    }

    public bool HasPasswordVisibilityButton
    {
        get { return ButVisibility != null; }
    }
}
