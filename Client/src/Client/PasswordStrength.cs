/*
 * Template-built widget that rates the password typed into an attached entry, using a level bar
 * and a label. Assigning PasswordEntry subscribes to the entry's Changed event, and each change
 * passes the text to SetPasswordStrength. That method first checks a forbidden list, then scores a
 * non-empty password with the method chosen in the current data source settings. The score maps to
 * a bar level from 0 to 5, a translated label and a CSS class on the widget for styling.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client
{
  [Template("PasswordStrength.glade")]
  [GLib.TypeName("PasswordStrength")]
  public class PasswordStrength : Bin
  {    
    [Child] private Label lblStrength;    
    [Child] private LevelBar lvlStrength;
    private Entry passwordEntry;

    /// <summary>
    /// Registers the class as a GLib type once, before any instance is created.
    /// </summary>
    static PasswordStrength()
    {
      GType = GLib.Object.RegisterGType(typeof(PasswordStrength));
    }

    public PasswordStrength()
    {
    }

    /// <summary>
    /// The template is instantiated and its [Child] fields are bound here, before any property or
    /// strength update uses them.
    /// </summary>
    public PasswordStrength(IntPtr raw) : base(raw)
    {
      global::Client.Utils.WidgetUtils.InitTemplate(this);      
      global::Client.Utils.WidgetUtils.BindTemplateChildren(this);     
    }

    public static new GLib.GType GType { get; }

    [GLib.Property("text")]
    public string Text
    {
      get
      {
        // A missing label reads as an empty string.
        return lblStrength?.Text ?? string.Empty;
      }
      set
      {
        lblStrength.Text = value;
      }
    }

    [GLib.Property("password-entry")]
    public Entry PasswordEntry
    {
      get
      {
        return passwordEntry;
      }

      set
      {
        // The old entry is unsubscribed first, so only the current entry drives updates.
        if (passwordEntry != null)
          passwordEntry.Changed -= OnPasswordChanged;
        passwordEntry = value;
        passwordEntry.Changed += OnPasswordChanged;
      }
    }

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
      // The value stays -1 when the password is empty or the configured method matches no case; 2
      // is set for a forbidden password.
      int result = -1;

      // The forbidden check runs before the empty check, so an empty string on the forbidden list
      // is rated as forbidden.
      if (IsForbiddenPassword(password))
      {
        result = 2;
      }
      else if (!string.IsNullOrEmpty(password))
      {
        switch (EngineCurrencyManager.CurrentUIEngine.DataSourceSettings.PasswordStrengthMethod)
        {
          case PasswordStrengthCalculator.Zxcvbn:
            result = PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(EngineCurrencyManager.CurrentUIEngine, password);
            break;
          case PasswordStrengthCalculator.Google:
            result = PasswordQualityHelper.EstimatePasswordWithGoogleMethod(EngineCurrencyManager.CurrentUIEngine, password);
            break;
          case PasswordStrengthCalculator.Shannon:                    
            result = PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(EngineCurrencyManager.CurrentUIEngine, password);
            break;
        }
      }

      // All style classes are removed first, so at most one rating class remains after each
      // update.
      this.StyleContext.ClearClasses();
      
      // The score bands are: up to 10 very weak (level 1), up to 30 weak (2), up to 50 good (3),
      // up to 70 strong (4), below 100 very strong (5), and exactly 100 perfect (5). For example,
      // 45 lands in the good band at level 3. A score above 100 matches no branch and keeps the
      // previous bar value and text with no rating class.
      if (result == -1)
      {
        this.lvlStrength.Value = 0;
        this.Text = string.Empty;
      }
      else if (result == 2)
      {
        this.lvlStrength.Value = 0;
        this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Forbidden", LocalizationManager.UICulture);
        this.StyleContext.AddClass("passwordForbidden");
      }
      else if (result == 1)
      {
        this.lvlStrength.Value = 1;
        this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_PopularPassword", LocalizationManager.UICulture);
        this.StyleContext.AddClass("passwordPopular");
      }
      else if (result <= 10)
      {
        this.lvlStrength.Value = 1;
        this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryWeak", LocalizationManager.UICulture);
        this.StyleContext.AddClass("passwordVeryWeak");
      }
      else if (result <= 30)
      {
        this.lvlStrength.Value = 2;
        this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Weak", LocalizationManager.UICulture);
        this.StyleContext.AddClass("passwordWeak");
      }
      else if (result <= 50)
      {
        this.lvlStrength.Value = 3;
        this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Good", LocalizationManager.UICulture);
        this.StyleContext.AddClass("passwordGood");
      }
      else if (result <= 70)
      {
        this.lvlStrength.Value = 4;
        this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Strong", LocalizationManager.UICulture);
        this.StyleContext.AddClass("passwordStrong");
      }
      else if (result < 100)
      {
        this.lvlStrength.Value = 5;
        this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryStrong", LocalizationManager.UICulture);
        this.StyleContext.AddClass("passwordVeryStrong");
      }
      else if (result == 100)
      {
        this.lvlStrength.Value = 5;
        this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Perfect", LocalizationManager.UICulture);
        this.StyleContext.AddClass("passwordPerfect");
      }
    }

    private void OnPasswordChanged(object sender, EventArgs args)
    {
      // The custom entry is tested before plain Entry so it is rated by its Password value, not by
      // Text; senders of any other type are ignored.
      if (sender is global::Client.Views.Controls.PasswordEntry passwordEntry)
      {
        this.SetPasswordStrength(passwordEntry.Password);
      }
      else if (sender is Entry entry)
      {
        this.SetPasswordStrength(entry.Text);
      }         
    }
  }
}
