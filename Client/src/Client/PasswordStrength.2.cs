/*
 * Runs a GTK composite widget that shows a password's strength as a level bar plus a translated
 * label and a CSS class. Assigning PasswordEntry subscribes to that entry's Changed event, so each
 * edit feeds the entry's text into SetPasswordStrength. That method checks the forbidden list
 * first, then scores the password with the estimator chosen in the current UI engine's data source
 * settings. It maps the score to a bar level, a label and a style class.
 */
namespace Client;

using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Enums;
using PasswordStrengthCalculator = Daldevel.RemoteDesktopManager.PasswordStrengthCalculator;

[Gtk.TemplateAttribute("PasswordStrength.glade")]
[GLib.TypeName("PasswordStrength")]
public class PasswordStrength : Gtk.Bin
{
    [global::Gtk.ChildAttribute()]
    private global::Gtk.Label lblStrength;

    [global::Gtk.ChildAttribute()]
    private global::Gtk.LevelBar lvlStrength;

    private Gtk.Entry passwordEntry;

    static PasswordStrength()
    {
        GType = GLib.Object.RegisterGType(typeof(PasswordStrength));
    }

    public PasswordStrength() { }

    /// <summary>
    /// Only this constructor runs the template setup that binds lblStrength and lvlStrength from
    /// the fields marked with ChildAttribute.
    /// </summary>
    public PasswordStrength(System.IntPtr raw) : base(raw)
    {
        WidgetUtils.InitTemplate<PasswordStrength>(this);
        WidgetUtils.BindTemplateChildren<PasswordStrength>(this);
    }
    
        public static new GLib.GType GType { get; }

    [GLib.PropertyAttribute("text")]
    public string Text
    {
        // The null-conditional covers a label that is not bound yet, returning an empty string
        // instead of throwing.
        get => lblStrength?.Text ?? string.Empty;
        set => lblStrength.Text = value;
    }
    
    [GLib.PropertyAttribute("password-entry")]
    public Gtk.Entry PasswordEntry
    {
        get => passwordEntry;
        // The old entry is unhooked before the new one is hooked, so only one entry drives the
        // indicator and reassigning does not stack handlers; assigning null just detaches.
        set
        {
            if (passwordEntry != null)
            {
                passwordEntry.Changed -= OnPasswordChanged;;
            }

            passwordEntry = value;

            if (passwordEntry != null)
            {
                passwordEntry.Changed += OnPasswordChanged;
            }
        }
    }

    /// <summary>
    /// Uses exact, case-sensitive equality against every entry, and fetches the list again on each
    /// call.
    /// </summary>
    private static bool IsForbiddenPassword(string password)
    {
        var forbiddenPasswords = PasswordQualityHelper.GetForbiddenPasswords();
        
        foreach (var forbiddenPassword in forbiddenPasswords)
        {
            if (password == forbiddenPassword)
            {
                return true;
            }
        }

        return false;
    }

    public void SetPasswordStrength(string password)
    {
        // -1 means "no score". It stays -1 for a null or empty password, and for a strength method
        // that the switch does not handle.
        int passwordScore = -1;

        // The forbidden check runs before the empty check, and score 2 is used as the forbidden
        // marker that the display chain below tests for.
        if (IsForbiddenPassword(password))
        {
            passwordScore = 2;
        }
        else if (!string.IsNullOrEmpty(password))
        {
            switch (EngineCurrencyManager.CurrentUIEngine.DataSourceSettings.PasswordStrengthMethod)
            {
                case PasswordStrengthCalculator.Google:
                    passwordScore = PasswordQualityHelper.EstimatePasswordWithGoogleMethod(EngineCurrencyManager.CurrentUIEngine, password);
                    break;
                // Zxcvbn and TipzorJs share the same estimator.
                case PasswordStrengthCalculator.Zxcvbn:
                case PasswordStrengthCalculator.TipzorJs:
                    passwordScore = PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(EngineCurrencyManager.CurrentUIEngine, password);
                    break;
            }
        }

        // Classes are cleared first so that only the class for the current band remains on the
        // widget.
        StyleContext.ClearClasses();

        if (passwordScore == -1)
        {
            lvlStrength.Value = 0;
            Text = string.Empty;
        }
        else if (passwordScore == 2)
        {
            lvlStrength.Value = 0;
            Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Forbidden", LocalizationManager.UICulture);
            StyleContext.AddClass("passwordForbidden");
        }
        else if (passwordScore == 1)
        {
            lvlStrength.Value = 1;
            Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_PopularPassword", LocalizationManager.UICulture);
            StyleContext.AddClass("passwordPopular");
        }
        else if (passwordScore <= 10)
        {
            lvlStrength.Value = 1;
            Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryWeak", LocalizationManager.UICulture);
            StyleContext.AddClass("passwordVeryWeak");
        }
        else if (passwordScore <= 30)
        {
            lvlStrength.Value = 2;
            Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Weak", LocalizationManager.UICulture);
            StyleContext.AddClass("passwordWeak");
        }
        else if (passwordScore <= 50)
        {
            lvlStrength.Value = 3;
            Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Good", LocalizationManager.UICulture);
            StyleContext.AddClass("passwordGood");
        }
        else if (passwordScore <= 70)
        {
            lvlStrength.Value = 4;
            Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Strong", LocalizationManager.UICulture);
            StyleContext.AddClass("passwordStrong");
        }
        else if (passwordScore < 100)
        {
            lvlStrength.Value = 5;
            Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryStrong", LocalizationManager.UICulture);
            StyleContext.AddClass("passwordVeryStrong");
        }
        else if (passwordScore == 100)
        {
            lvlStrength.Value = 5;
            Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Perfect", LocalizationManager.UICulture);
            StyleContext.AddClass("passwordPerfect");
        }
    }
    
    private void OnPasswordChanged(object sender, EventArgs args)
    {
        // The custom PasswordEntry control is tested first and read through its Password property.
        // Any other Gtk.Entry is read through Text, and other senders are ignored.
        if (sender is Client.Views.Controls.PasswordEntry passwordEntry)
        {
            this.SetPasswordStrength(passwordEntry.Password);
        }
        else if (sender is Gtk.Entry entry)
        {
            this.SetPasswordStrength(entry.Text);
        }
    }
}
