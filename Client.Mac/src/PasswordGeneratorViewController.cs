/*
 * Runs a password generator dialog: it builds a list of password templates, loads the chosen one
 * into a bindable model, and fills a list of generated passwords from that model when the user
 * asks. Selecting a template goes through SelectedPasswordTemplateChanged, which picks the stored
 * settings, sets the enable flags, wraps the settings in a new Model and calls RefreshUI to work
 * out which template actions are allowed. Generation copies the model back into a fresh
 * PasswordConfiguration per mode, then makes up to c_PasswordCount passwords, leaving out any
 * listed in the forbidden password file. The flags bindingsUpdating and modeUpdating keep the
 * template change and the mode observer from re-entering each other. Most setters raise will/did
 * change notifications so that Cocoa bindings in the view pick up new values.
 */
using AppKit;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using CoreGraphics;
using System.IO;
using Client;
using Client.Scaffolds;
using System.Windows.Forms;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    public partial class PasswordGeneratorViewController : BaseViewController
    {
		/// <summary>
		/// Number of generation rounds per click; a round whose password is empty or forbidden adds
		/// nothing, so the list can end up shorter.
		/// </summary>
		const int c_PasswordCount = 30;
		/// <summary>
		/// Extra dialog button, handed to the host through AdditionalDialogControls and set up in
		/// Initialize.
		/// </summary>
		readonly NSButton butForbiddenPassword = new NSButton();
		readonly bool showSharedOption;
		readonly BaseArrayModel passwordListModel;
		/// <summary>
		/// Source of the connection's complexity rules; AwakeFromNib, RefreshPasswordTemplates and
		/// RefreshUI treat a null source as having no complexity.
		/// </summary>
		readonly SecurityConnectionModel passwordComplexity;
		/// <summary>
		/// When true the dialog shows Close and Select buttons; when false the cancel button is
		/// hidden and the OK button reads Close.
		/// </summary>
		readonly bool enableOKCancel;

		/// <summary>
		/// Filled on first read by AvailablePasswordComplexityValidations and reused after that.
		/// </summary>
		NSArray availablePasswordComplexityValidations;
		PasswordConfigurationModel[] availablePasswordTemplates;
		bool canChangeTemplate;
		bool canEditTextPhonetic;
		/// <summary>
		/// Set while SelectedPasswordTemplateChanged runs; RefreshModeUI does nothing while it is
		/// set.
		/// </summary>
		bool bindingsUpdating;
		/// <summary>
		/// Set while RefreshModeUI runs; SelectedPasswordTemplateChanged does nothing while it is
		/// set, so neither handler can re-enter the other.
		/// </summary>
		bool modeUpdating;
		bool enableAddTemplate;
		bool enableCustomCharactersPicker;
		bool enableDefault;
		bool enableDeleteTemplate;
		bool enableHumanReadable;
		bool enableMode;
		bool enablePronounceable;
		bool enableStrong;
		bool enableUsePattern;
		bool enableUseSpecifiedSettings;
		PasswordConfigurationModel model;
		string selectedPassword;
		PasswordConfigurationModel selectedPasswordTemplate;
		string textPhonetic;
		string passwordQualityView;
		string[] patternList;
		/// <summary>
		/// True once AwakeFromNib has selected the connection's complexity template; RefreshUI uses
		/// it to keep the template changeable even when the data source forces a default template.
		/// </summary>
		bool passwordComplexityFromConnection;

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                // The forbidden-password button is the only extra control this controller hands to
                // the dialog host.
                return new[] { butForbiddenPassword };
            }
        }

        [Export("availablePasswordComplexityValidations")]
        public NSArray AvailablePasswordComplexityValidations
        {
			get
			{
				// Built once from the enum values and kept for later reads.
				if (this.availablePasswordComplexityValidations == null)
					availablePasswordComplexityValidations = UIHelper.GetEnumValues<PasswordComplexityValidation>();
				return availablePasswordComplexityValidations;
			}
		}

        [Export("availablePasswordTemplates")]
        public PasswordConfigurationModel[] AvailablePasswordTemplates
        {
			get { return this.availablePasswordTemplates; }
			set
			{
				// The will/did change notifications let bound controls reload the template array.
				WillChangeValue("availablePasswordTemplates");
				availablePasswordTemplates = value; 
				DidChangeValue("availablePasswordTemplates");
			}
		}

        [Export("canEditTextPhonetic")]
        public bool CanEditTextPhonetic
        {
            get
            {
                return this.canEditTextPhonetic;
            }
            set
            {
                WillChangeValue("canEditTextPhonetic");
                canEditTextPhonetic = value;
                DidChangeValue("canEditTextPhonetic");
            }
        }

        [Export("customCharacters")]
        public string CustomCharacters
        {
            get
            {
                // Reads and writes go straight to the current Model, so Model has to be set before
                // this property is used.
                return Model.CustomCharacters;
            }
            set
            {
                WillChangeValue("customCharacters");
                Model.CustomCharacters = value;
                DidChangeValue("customCharacters");
                // Refreshing recomputes EnableCustomCharactersPicker, which follows whether this
                // text is empty.
                RefreshUI();
            }
        }

        [Export("enableDefault")]
        public bool EnableDefault
        {
            get
            {
                return this.enableDefault;
            }
            set
            {
                WillChangeValue("enableDefault");
                this.enableDefault = value;
                DidChangeValue("enableDefault");
            }
        }

        [Export("enableAddTemplate")]
        bool EnableAddTemplate
        {
            get
            {
                return this.enableAddTemplate;
            }
            set
            {
                WillChangeValue("enableAddTemplate");
                this.enableAddTemplate = value;
                DidChangeValue("enableAddTemplate");
            }
        }

        [Export("enableCustomCharactersPicker")]
        bool EnableCustomCharactersPicker
        {
            get
            {
                return this.enableCustomCharactersPicker;
            }
            set
            {
                WillChangeValue("enableCustomCharactersPicker");
                this.enableCustomCharactersPicker = value;
                DidChangeValue("enableCustomCharactersPicker");
            }
        }

        [Export("enableDeleteTemplate")]
        bool EnableDeleteTemplate
        {
            get
            {
                return this.enableDeleteTemplate;
            }
            set
            {
                WillChangeValue("enableDeleteTemplate");
                this.enableDeleteTemplate = value;
                DidChangeValue("enableDeleteTemplate");
            }
        }

        [Export("enableHumanReadable")]
        bool EnableHumanReadable
        {
            get
            {
                return this.enableHumanReadable;
            }
            set
            {
                WillChangeValue("enableHumanReadable");
                this.enableHumanReadable = value;
                DidChangeValue("enableHumanReadable");
            }
        }

        [Export("enableMode")]
        bool EnableMode
        {
            get
            {
                return this.enableMode;
            }
            set
            {
                WillChangeValue("enableMode");
                this.enableMode = value;
                DidChangeValue("enableMode");
            }
        }

        [Export("enablePronounceable")]
        bool EnablePronounceable
        {
            get
            {
                return this.enablePronounceable;
            }
            set
            {
                WillChangeValue("enablePronounceable");
                this.enablePronounceable = value;
                DidChangeValue("enablePronounceable");
            }
        }

        [Export("enableStrong")]
        bool EnableStrong
        {
            get
            {
                return this.enableStrong;
            }
            set
            {
                WillChangeValue("enableStrong");
                this.enableStrong = value;
                DidChangeValue("enableStrong");
            }
        }

        [Export("enableUsePattern")]
        bool EnableUsePattern
        {
            get
            {
                return this.enableUsePattern;
            }
            set
            {
                WillChangeValue("enableUsePattern");
                this.enableUsePattern = value;
                DidChangeValue("enableUsePattern");
            }
        }

        [Export("canChangeTemplate")]
        bool CanChangeTemplate
        {
            get
            {
                return this.canChangeTemplate;
            }
            set
            {
                WillChangeValue("canChangeTemplate");
                this.canChangeTemplate = value;
                DidChangeValue("canChangeTemplate");
            }
        }

        [Export("enableUseSpecifiedSettings")]
        bool EnableUseSpecifiedSettings
        {
            get
            {
                return this.enableUseSpecifiedSettings;
            }
            set
            {
                WillChangeValue("enableUseSpecifiedSettings");
                this.enableUseSpecifiedSettings = value;
                DidChangeValue("enableUseSpecifiedSettings");
            }
        }

        [Export("model")]
        public PasswordConfigurationModel Model
        {
            get
            {
                return this.model;
            }
            set
            {
                WillChangeValue("model");
                model = value;
                DidChangeValue("model");
            }
        }

        [Export("passwordComplexityValidation")]
        public EnumValueModel PasswordComplexityValidationValue
        {
            get
            {
                // Finds the enum entry whose value matches the connection's complexity validation;
                // the result is null when none matches.
                return AvailablePasswordComplexityValidations.ToManagedArray<EnumValueModel>().FirstOrDefault(validation => validation.Value == this.passwordComplexity.PasswordComplexityValidationValue.Value);
            }
        }

        [Export("passwordListModel")]
        public BaseArrayModel PasswordListModel
        {
            get
            {
				// The list of generated passwords; GeneratePassword empties and refills it on each
				// run.
				return this.passwordListModel;
			}
		}

        [Export("passwordQualityView")]
        public string PasswordQualityView
        {
            get
            {
                return this.passwordQualityView;
            }
            set
            {
                this.passwordQualityView = value;
            }
        }

        [Export("patternList")]
        public string[] PatternList
        {
            get { return this.patternList; }
			set { this.patternList = value; }
		}

        [Export("selectedPassword")]
        public string SelectedPassword
        {
            get
            {
                return this.selectedPassword;
            }
            set
            {
                WillChangeValue("selectedPassword");
                this.selectedPassword = value;
                DidChangeValue("selectedPassword");
            }
        }

        [Export("selectedPasswordTemplate")]
        public PasswordConfigurationModel SelectedPasswordTemplate
        {
            get
            {
                return this.selectedPasswordTemplate;
            }
            set
            {
                WillChangeValue("selectedPasswordTemplate");
                this.selectedPasswordTemplate = value;
                DidChangeValue("selectedPasswordTemplate");
                // Assigning a template reloads its settings into a new Model and then recomputes
                // the template buttons, so setting this property is how the dialog switches
                // templates.
                this.SelectedPasswordTemplateChanged();
                this.RefreshUI();
            }
        }

        [Export("textPhonetic")]
        public string TextPhonetic
        {
            get
            {
				return this.textPhonetic;
			}
			set
			{
				// The value changes while CanEditTextPhonetic is true, and the flag is left false
				// afterwards, so observers see editing allowed only during the update.
				CanEditTextPhonetic = true;
				WillChangeValue("textPhonetic");
				textPhonetic = value; 
				DidChangeValue("textPhonetic");
				CanEditTextPhonetic = false;
			}
		}

		private bool isPasswordComplexityFromConnection
		{
			get { return this.passwordComplexityFromConnection; }
			set { this.passwordComplexityFromConnection = value; }
		}

		public new PasswordGeneratorView View
		{
			get
			{
				// Casts the base view, which assumes the nib loads a PasswordGeneratorView.
				return (PasswordGeneratorView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.FrmPasswordGenerator_WizardTitle;
			this.headerView.Image = ImageResources.RibbonPasswordGeneratorLarge;

            // The OK button always stays visible; only the cancel button is hidden when
            // enableOKCancel is false.
            if (enableOKCancel)
            {
                this.DialogHost.CancelButton.Title = UIResources.butClose;
                this.DialogHost.OKButton.Title = UIResources.butSelect;
            }
            else
            {
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.butClose;
            }

			// Each label gets the localized name followed by a literal list of the characters in
			// that class.
			this.chkUpperCase.Title = UIResources.lblUpperCase + "(A-Z)";
			this.chkLowerCase.Title = UIResources.lblLowerCase + "(a-z)";
			this.chkDigits.Title = UIResources.lblDigits + "(0-9)";
			this.chkMinus.Title = UIResources.lblMinus + "(-)";
			this.chkUnderline.Title = UIResources.lblUnderline + "(_)";
			this.chkSpace.Title = UIResources.lblSpace + "( )";
			this.chkSpecialChar.Title = UIResources.lblSpecialChar + "(!#$%*+,./:?@^{|}~;')";
			this.chkBrackets.Title = UIResources.lblBrackets + "([ ] ( ) < > { })";

            // Each change of selectedPasswordTemplate re-reads the list selection and refreshes
            // the phonetic text; changes of EnableMode go through RefreshModeUI.
            ObservingHandler.StartObserving(this, "selectedPasswordTemplate", NSKeyValueObservingOptions.New, acPassword_DataChanged);
            ObservingHandler.StartObserving(this, "EnableMode", NSKeyValueObservingOptions.New, eventHandler_EnableModeChanged);
			// The quality control's passwordQuality binding follows the passwordQualityView
			// string.
			txtPasswordQuality.Bind("passwordQuality".ToNSString(), this, "passwordQualityView", ObjectHelper.NSDictionaryEmpty);
			// The template list has to exist before any selection below, because indexes 0 and 1
			// and the default lookup all read this array.
			this.RefreshPasswordTemplates();

			// When the data source forces a default template, the entry whose ID matches
			// DefaultPasswordTemplate is chosen, and the built-in entry at index 0 is the fallback
			// when none matches.
			if (ConnectionManager.DataSourceSettings.ForceDefaultPasswordTemplate)
			{
				PasswordConfigurationModel defaultPasswordConfig = AvailablePasswordTemplates.FirstOrDefault(template => template.ID == ConnectionManager.DataSourceSettings.DefaultPasswordTemplate);
                this.SelectedPasswordTemplate = defaultPasswordConfig ?? AvailablePasswordTemplates[0];
			}
			else
			{
				PasswordComplexity passwordComplexity = this.passwordComplexity == null ? null : this.passwordComplexity.GetPasswordComplexity();

				// RefreshPasswordTemplates inserts the connection complexity template at index 1
				// under this same condition, so index 1 is that template here. Example: with a
				// non-empty complexity the list is [Default, complexity, A, B], and index 1
				// selects the complexity entry.
				if (passwordComplexity != null && passwordComplexity.IsEmpty == false)
				{
                    this.SelectedPasswordTemplate = AvailablePasswordTemplates[1]; 
                    this.isPasswordComplexityFromConnection = true;
				}
				else
				{
					this.SelectedPasswordTemplate = AvailablePasswordTemplates[0];
				}
			}
			// Runs the change and refresh again after the flag above is set, so RefreshUI sees
			// isPasswordComplexityFromConnection; the setter ran them before the flag had its
			// value.
			this.SelectedPasswordTemplateChanged();
			this.RefreshUI();
		}

		public override bool Release()
		{
			// Model is cleared only when the base release succeeds; a false result leaves the
			// state as it was.
			if (base.Release() == false)
			{
				return false;
			}

			Model = null;

			return true;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// Loads the saved patterns first, so the patternList binding has values.
			this.LoadPatternList();
			this.butForbiddenPassword.Title = UIResources.butForbiddenPassword;
			butForbiddenPassword.BezelStyle = NSBezelStyle.Rounded;
			butForbiddenPassword.Bordered = true;
			butForbiddenPassword.Font = NSFont.SystemFontOfSize(13f);
			butForbiddenPassword.SetButtonType(NSButtonType.MomentaryPushIn);
			// The negate-boolean transformer enables the button only while enableMode is false;
			// SelectedPasswordTemplateChanged sets enableMode to true only for the built-in
			// default template.
			butForbiddenPassword.Bind(NSButton.EnabledBinding, this, "enableMode", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			butForbiddenPassword.Activated += (sender2, e2) =>
			{
				// The sheet's controller is disposed as soon as the sheet returns.
				using (var forbiddenPasswordViewController = new ForbiddenPasswordViewController())
				{
					DialogHelper.RunSheetForController(forbiddenPasswordViewController);
				}
			};
		}

		[Action("butAdd_Click:")]
		private void butAdd_Click(NSObject sender)
		{
			var passwordConfiguration = Model.PasswordConfiguration;
			
			// Here the length check only stops Custom mode; the other modes go on even when
			// RequiredChars exceeds Length.
			if (passwordConfiguration.RequiredChars > passwordConfiguration.Length)
			{
				if (passwordConfiguration.Mode == PasswordGeneratorMode.Custom)
				{
					MessageBoxHelper.ShowMessage(MsgResources.PasswordLengthMustBeEqualOrGreaterThanTheAmountOfRequiredCharacters, null, null);
					return;
				}
			}

			bool localTemplate = true;

			// The shared-or-local choice is offered only in the enterprise edition with
			// showSharedOption set; without local edit rights the new template is always shared.
			if (Kernel.RegistrationService.IsEnterpriseEdition && this.showSharedOption)
			{
				if (PasswordTemplateManager.CanEditLocal)
				{
					var answer = MessageBoxHelper.ShowCustomQuestion(null, MsgResources.DoYouWantToCreateASharedOrLocalTemplate, MsgResources.CreateALocalTemplate, MsgResources.CreateASharedTemplate, UIResources.butCancel, string.Empty);

					if (answer == DialogResult.Cancel)
					{
						return;
					}

					// A Yes answer makes a local template, and any other answer that is not Cancel
					// makes a shared one.
					localTemplate = answer == DialogResult.Yes;
				}
				else
				{
					localTemplate = false;
				}
			}

			var newNameViewController = new NewNameViewController(UIResources.gbTemplateName, null);

			if (DialogHelper.RunSheetForController(newNameViewController) == DialogResult.OK)
			{
				// Names are compared only against the local option templates, and by exact string
				// equality.
				if (OptionManager.Options.PasswordConfigurationTemplates.Any(template => template.Name == newNameViewController.TextValue))
				{
					MessageBoxHelper.ShowMessage(MsgResources.DuplicateTemplateName, null, null);
					return;
				}
				var newPasswordConfiguration = new PasswordConfiguration();
				// Copies the current model into the new configuration with the same per-mode rules
				// that generation uses.
				this.SetSelectedTabViewInConfigurationData(newPasswordConfiguration);
				newPasswordConfiguration.Name = newNameViewController.TextValue;

				if (localTemplate)
				{
					OptionManager.Options.PasswordConfigurationTemplates.Add(newPasswordConfiguration);
					OptionManager.SaveOptions(false);
				}
				else
				{
					// Shared templates are flagged and saved with the data source settings instead
					// of the local options.
					var ds = ConnectionManager.DataSourceSettings;
					newPasswordConfiguration.IsShared = true;
					ds.PasswordConfigurationTemplates.Add(newPasswordConfiguration);
					DataSourceManager.SaveDataSourceSettings(ConnectionManager.DataSource, ds);
				}

                // Rebuilds the list, then reselects the new entry by name; if no entry has that
                // name, the default at index 0 is used.
                this.RefreshPasswordTemplates();
				var newSelectedPasswordTemplate = AvailablePasswordTemplates.FirstOrDefault(template => template.Name == newNameViewController.TextValue);
				this.SelectedPasswordTemplate = newSelectedPasswordTemplate ?? AvailablePasswordTemplates[0];
			}
		}

        [Action("butCopyToClipboard_Click:")]
        private void butCopyToClipboard_Click(NSObject sender)
        {
			bool res;

			// Nothing is copied while SelectedPassword is null; an empty selection leaves it as
			// the empty string, which is still passed on.
			if (this.SelectedPassword != null)
            {
                res = Kernel.ClipboardService.Copy(this.SelectedPassword);
            }
        }

        [Action("butDelete_Click:")]
        private void butDelete_Click(NSObject sender)
        {
            // Any answer other than Yes stops the delete.
            if (MessageBoxHelper.ShowQuestion(MsgResources.DoYouReallyWantToDeleteThisTemplate, false) != DialogResult.Yes)
            {
                return;
            }

            // Walks backwards so RemoveAt does not shift entries not yet visited; entries match by
            // equality with the selected template's configuration, and the options are saved after
            // each removal.
            for (var i = OptionManager.Options.PasswordConfigurationTemplates.Count - 1; i >= 0; i--)
            {
                if (OptionManager.Options.PasswordConfigurationTemplates[i] == this.SelectedPasswordTemplate.PasswordConfiguration)
                {
					OptionManager.Options.PasswordConfigurationTemplates.RemoveAt(i);
					OptionManager.SaveOptions(false);
                }
            }

            // The data source delete runs for every template, local or shared.
            ConnectionManager.DataSource.DeletePasswordTemplate(SelectedPasswordTemplate.PasswordConfiguration);
			
            this.RefreshPasswordTemplates();
            // After the delete, the selection returns to the built-in default entry, which reloads
            // its settings.
            this.SelectedPasswordTemplate = AvailablePasswordTemplates[0];
        }

        [Action("butGenerate_Click:")]
        private void butGenerate_Click(NSObject sender)
        {
            this.GeneratePassword();
        }

        [Action("butHelp_Click:")]
        private void butHelp_Click(NSObject sender)
        {
            var dlgHelpPasswordGenerator = new HelpPasswordGeneratorViewController();
            var ret = DialogHelper.RunSheetForController(dlgHelpPasswordGenerator);
        }

		private void LoadPatternList()
		{
			// Copies the saved patterns into a new array and notifies patternList observers, so
			// bound controls reload after GeneratePassword records a pattern.
			List<string> allPatterns = new List<string>();

			if (OptionManager.Options.PasswordGenerator.SELROVIAPatternArray.Length > 0)
			{
				allPatterns.AddRange(OptionManager.Options.PasswordGenerator.SELROVIAPatternArray);
			}

			this.WillChangeValue("patternList");
			this.PatternList = allPatterns.ToArray();
			this.DidChangeValue("patternList");
		}

        /// <summary>
        /// Fills the given configuration from the connection's complexity, switches it to Default
        /// mode, and turns off EnableMode along with five of the per-mode flags.
        /// </summary>
        private void SetPasswordTemplateDefault(PasswordConfiguration configuration)
        {
            if (configuration == null)
            {
                return;
            }

            // Only SelectedPasswordTemplateChanged calls this, for the template named
            // Template_PasswordComplexity, which RefreshPasswordTemplates adds only when the
            // complexity source gives a non-empty value.
            var passwordComplexity = this.passwordComplexity.GetPasswordComplexity();
            PasswordGeneratorHelper.SetSpecifiedSettings(passwordComplexity, configuration);

            configuration.Mode = PasswordGeneratorMode.Default;
            configuration.Complexity = passwordComplexity;

            this.EnableUseSpecifiedSettings = false;
            this.EnablePronounceable = false;
            this.EnableUsePattern = false;
            this.EnableHumanReadable = false;
            this.EnableMode = false;
            this.EnableDefault = false;
            this.RefreshUI();
        }
        
        private void SetPasswordTemplateModel(PasswordConfiguration passwordConfiguration)
        {
            // Does nothing while Model is null; otherwise the bound Model is replaced by a new
            // wrapper around the given configuration.
            if (this.Model == null)
            {
                return;
            }

            var model = new PasswordConfigurationModel(passwordConfiguration);
            this.Model = model;

            this.RefreshUI();
        }

        private void acPassword_DataChanged(string key, NSObject value, NSDictionary change)
        {
            // The order matters: the phonetic text reads SelectedPassword, which the first call
            // updates.
            this.SelectedPasswordsChanged();
            this.RefreshPasswordPhonetic();
        }

        private void RefreshPasswordTemplates()
        {
            var ds = ConnectionManager.DataSourceSettings;

            var passwordTemplates = new List<PasswordConfiguration>();

            passwordTemplates.AddRange(ds.PasswordConfigurationTemplates);

            // Local templates join the shared ones when the data source has no settings support or
            // local editing is allowed.
            if (!DataSourceManager.DataSource.IsDataSourceSettingsSupported || PasswordTemplateManager.CanEditLocal)
            {
				passwordTemplates.AddRange(OptionManager.Options.PasswordConfigurationTemplates);
            }

            // Sorting by name happens before the fixed entries are inserted, so the default stays
            // first and the complexity template second. Example: shared B and local A become
            // [Default, A, B], or [Default, complexity, A, B] with a non-empty complexity.
            passwordTemplates = passwordTemplates.OrderBy(template => template.Name).ToList();

            var templateDefault = new PasswordConfiguration { Name = BusinessResources.Template_Default };
            passwordTemplates.Insert(0, templateDefault);

            var passwordComplexity = this.passwordComplexity == null ? null : this.passwordComplexity.GetPasswordComplexity();

            if (passwordComplexity != null && passwordComplexity.IsEmpty == false)
            {
                var templatePasswordComplexity = new PasswordConfiguration();
                templatePasswordComplexity.Name = BusinessResources.Template_PasswordComplexity;
                templatePasswordComplexity.Complexity = passwordComplexity;

                passwordTemplates.Insert(1, templatePasswordComplexity);
            }

            // Each call builds new wrappers, which is why callers reselect a template after every
            // refresh.
            this.AvailablePasswordTemplates = passwordTemplates.Select(template => new PasswordConfigurationModel(template)).ToArray();
        }

        private void SetSelectedTabViewInConfigurationData(PasswordConfiguration configuration)
        {
            // Any selection other than the built-in default at index 0 counts as user-created
            // here, which keeps the stored minimums below even for classes that are turned off.
            bool isUserCreatedPasswordTemplate = this.SelectedPasswordTemplate != this.AvailablePasswordTemplates[0];
            var mode = this.Model.PasswordConfiguration.Mode;

            configuration.Mode = mode;
			configuration.PreviewPasswordCount = this.Model.PreviewPasswordCount;

            switch (mode)
            {
                // Default mode takes the length and minimums from the complexity settings and
                // includes a class only when its minimum is above zero. Example: a
                // MinimumNumericCount of 2 gives DigitsMin 2 and IncludeDigits true; 0 gives
                // IncludeDigits false.
                case PasswordGeneratorMode.Default:
					configuration.LowerCaseMin = Model.Complexity.MinimumLowerCaseCount;
					configuration.UpperCaseMin = Model.Complexity.MinimumUpperCaseCount;
					configuration.DigitsMin = Model.Complexity.MinimumNumericCount;
					configuration.SpecialCharMin = Model.Complexity.MinimumSymbolCount;
					configuration.Length = Model.Complexity.MinimumLengthCount;

                    configuration.IncludeLowerCase = Model.Complexity.MinimumLowerCaseCount > 0;
                    configuration.IncludeUpperCase = Model.Complexity.MinimumUpperCaseCount > 0;
                    configuration.IncludeDigits = Model.Complexity.MinimumNumericCount > 0; 
                    configuration.IncludeSpecialChar = Model.Complexity.MinimumSymbolCount > 0;
                    configuration.Complexity = Model.Complexity.PasswordComplexity;

   
                    break;
				case PasswordGeneratorMode.Custom:

					configuration.Length = this.Model.Length;

					configuration.IncludeUpperCase = this.Model.IncludeUpperCase;
					configuration.IncludeLowerCase = this.Model.IncludeLowerCase;
					configuration.IncludeDigits = this.Model.IncludeDigits;
					configuration.IncludeSpecialChar = this.Model.IncludeSpecialChar;
					configuration.IncludeHighAnsi = this.Model.IncludeHighAnsi;
					configuration.IncludeMinus = this.Model.IncludeMinus;
                    configuration.IncludeUnderline = this.Model.IncludeUnderline;
                    configuration.IncludeSpace = this.Model.IncludeSpace;
                    configuration.IncludeBrackets = this.Model.IncludeBrackets;
					configuration.CustomCharacters = this.Model.CustomCharacters;
					configuration.CustomExcludeCharacters = this.Model.CustomExcludeCharacters;

					// set password templates minimum values to zero
                        configuration.BracketsMin = this.Model.IncludeBrackets || isUserCreatedPasswordTemplate ? this.Model.BracketsMin : 0;
                        // Example: on the default template with digits off and a DigitsMin of 3,
                        // DigitsMin becomes 0; on a saved template it stays 3. The custom
                        // characters minimum follows the picker flag, which RefreshUI sets when
                        // CustomCharacters is not empty.
                        configuration.DigitsMin = this.Model.IncludeDigits || isUserCreatedPasswordTemplate ? this.Model.DigitsMin : 0;
                        configuration.HighAnsiMin = this.Model.IncludeHighAnsi || isUserCreatedPasswordTemplate ? this.Model.HighAnsiMin : 0;
                        configuration.LowerCaseMin = this.Model.IncludeLowerCase || isUserCreatedPasswordTemplate ? this.Model.LowerCaseMin : 0;
                        configuration.UpperCaseMin = this.Model.IncludeUpperCase || isUserCreatedPasswordTemplate ? this.Model.UpperCaseMin : 0;
                        configuration.MinusMin = this.Model.IncludeMinus || isUserCreatedPasswordTemplate ? this.Model.MinusMin : 0;
                        configuration.SpaceMin = this.Model.IncludeSpace || isUserCreatedPasswordTemplate ? this.Model.SpaceMin : 0;
                        configuration.UnderlineMin = this.Model.IncludeUnderline || isUserCreatedPasswordTemplate ? this.Model.UnderlineMin : 0;
                        configuration.SpecialCharMin = this.Model.IncludeSpecialChar || isUserCreatedPasswordTemplate ? this.Model.SpecialCharMin : 0;
                        configuration.CustomCharactersMin = this.EnableCustomCharactersPicker || isUserCreatedPasswordTemplate ? this.Model.CustomCharactersMin : 0;

					// XML-compliant output adds &, < and > to the excluded characters;
					// ExcludeCharacters is appended to, not replaced.
					if (this.Model.XmlCompliant)
					{
						configuration.XmlCompliant = this.Model.XmlCompliant;
						configuration.ExcludeCharacters += @"&<>";
					}
					
					break;
                case PasswordGeneratorMode.Pronounceable:
                    configuration.Syllables = this.Model.Syllables;
                    configuration.Symbols = this.Model.Symbols;
                    configuration.Numerics = this.Model.Numerics;
                    break;
                case PasswordGeneratorMode.Pattern:
					configuration.Pattern = this.Model.Pattern;
                    configuration.PatternShuffleCharacters = this.Model.PatternShuffleCharacters;
                    break;
                case PasswordGeneratorMode.Memorable:
                    configuration.Length = this.Model.Length;
					configuration.PronounceableCaseMode = this.Model.PasswordConfiguration.PronounceableCaseMode;
                    configuration.IncludeDigits = this.Model.IncludeDigits;
					configuration.MorePronounceable = this.Model.MorePronounceable;
					configuration.CustomCharacters = this.Model.CustomCharacters;
					break;
				// Rule-based mode copies nothing beyond the mode, the preview count and the
				// complexity set below.
				case PasswordGeneratorMode.RuleBase:
					break;
			}

			// This runs for every mode, so it replaces the complexity the Default branch assigned;
			// the configuration receives a Clone() of the model's complexity.
			configuration.Complexity = this.Model.Complexity.PasswordComplexity.Clone();
        }

        private void SelectedPasswordsChanged()
        {
			// With no row selected the password becomes the empty string, not null.
			if (!this.acPassword.SelectedObjects.Any())
			{
				this.SelectedPassword = string.Empty;
				return;
			}

			// Only the first selected row is used; it is cast to the BindingNode type that
			// GeneratePassword inserts.
			var currAcPassword = (BindingNode)this.acPassword.SelectedObjects[0];
			this.SelectedPassword = (string)currAcPassword.Text;
        }

        private void eventHandler_EnableModeChanged(string key, NSObject value, NSDictionary change)
        {
            this.RefreshModeUI();
        }

        private void RefreshModeUI()
        {
            // Skipped while a template change is setting EnableMode, so that change does not start
            // a second refresh from inside itself.
            if (this.bindingsUpdating)
            {
                return;
            }

            this.modeUpdating = true;
            try
            {
                this.RefreshUI();
            }
            finally
            {
                this.modeUpdating = false;
            }
        }

        private void SelectedPasswordTemplateChanged()
        {
            if (this.modeUpdating)
            {
                return;
            }

            // The finally block clears the flag even if loading the template throws.
            this.bindingsUpdating = true;
            try
            {
			var ds = ConnectionManager.DataSourceSettings;

			var settings = new PasswordConfiguration();
            bool isUserCreatedPasswordTemplate = false;

                // Named templates are looked up by name, shared data source templates first, and
                // the first match wins; the flag for that template's mode is turned off along with
                // EnableMode, and the shared list has no case for RuleBase.
                if (this.SelectedPasswordTemplate != this.AvailablePasswordTemplates[0])
			{

					if (SelectedPasswordTemplate.Name != BusinessResources.Template_PasswordComplexity)
					{
						foreach (var passwordGeneratorTemplate in ds.PasswordConfigurationTemplates)
						{
							if (this.SelectedPasswordTemplate.Name == passwordGeneratorTemplate.Name)
							{
								settings = passwordGeneratorTemplate;
								isUserCreatedPasswordTemplate = true;
								switch (settings.Mode)
								{
									case PasswordGeneratorMode.Default:
										this.EnableDefault = false;
										break;
									case PasswordGeneratorMode.Pronounceable:
										this.EnableHumanReadable = false;
										break;
									case PasswordGeneratorMode.Pattern:
										this.EnableUsePattern = false;
										break;
									case PasswordGeneratorMode.Memorable:
										this.EnablePronounceable = false;
										break;
									case PasswordGeneratorMode.Custom:
										this.EnableUseSpecifiedSettings = false;
										break;
								}

								this.EnableMode = false;

								break;
							}
						}

						// Local templates are searched only when no shared template has the same
						// name, so a shared template hides a local one with that name.
						if (!isUserCreatedPasswordTemplate)
						{
							foreach (var passwordGeneratorTemplate in OptionManager.Options.PasswordConfigurationTemplates)
							{
								if (this.SelectedPasswordTemplate.Name == passwordGeneratorTemplate.Name)
								{
									settings = passwordGeneratorTemplate;
									switch (settings.Mode)
									{
										case PasswordGeneratorMode.Default:
											this.EnableDefault = false;
											break;
										case PasswordGeneratorMode.Pronounceable:
											this.EnableHumanReadable = false;
											break;
										case PasswordGeneratorMode.Pattern:
											this.EnableUsePattern = false;
											break;
										case PasswordGeneratorMode.Memorable:
											this.EnablePronounceable = false;
											break;
										case PasswordGeneratorMode.Custom:
											this.EnableUseSpecifiedSettings = false;
											break;
										case PasswordGeneratorMode.RuleBase:
											this.EnableStrong = false;
											break;
									}

									this.EnableMode = false;

									break;
								}
							}
						}
					}
			}

			// The built-in default enables every mode and the mode switch, and takes its settings
			// from the global generator options.
			if (this.SelectedPasswordTemplate == this.AvailablePasswordTemplates[0])
			{
					this.EnableMode = true;
					this.EnableDefault = true;
					this.EnablePronounceable = true;
					this.EnableStrong = true;
					this.EnableUsePattern = true;
					this.EnableHumanReadable = true;
					this.EnableUseSpecifiedSettings = true;

					settings = OptionManager.Options.PasswordGenerator;
			}
			else if (this.SelectedPasswordTemplate.Name == BusinessResources.Template_PasswordComplexity)
			{
				// settings is still the fresh configuration here, so the complexity template is
				// built from the connection's rules and not from any stored template.
				this.SetPasswordTemplateDefault(settings);
			}

			// The chosen settings become the new Model, which drives the bound controls.
			this.SetPasswordTemplateModel(settings);
            this.RefreshUI();
            }
            finally
            {
                bindingsUpdating = false;
            }
        }

        private void RefreshUI()
        {
            var mode = this.Model.PasswordConfiguration.Mode;
			// Reads Model, so Model has to be non-null whenever this runs.
			this.EnableCustomCharactersPicker = !string.IsNullOrEmpty(this.CustomCharacters);

            var ds = ConnectionManager.DataSourceSettings;
            var selectedTemplate = this.SelectedPasswordTemplate?.PasswordConfiguration;

            // True when some shared template carries the data source's default ID.
            var isDefaultTemplate = ds.PasswordConfigurationTemplates.Any(template => template.ID == ds.DefaultPasswordTemplate);
            var passwordComplexity = this.passwordComplexity == null ? null : this.passwordComplexity.GetPasswordComplexity();
            
            var isUsingDefaultTemplate = false;

            if (selectedTemplate != null) {
                isUsingDefaultTemplate = ds.DefaultPasswordTemplate == selectedTemplate.ID;
            }

            // The template can't be changed only when a default is forced, exists, is the one
            // selected, was not picked for connection complexity, and a complexity value exists.
            // Example: with the forced default selected and a null complexity the result is still
            // true.
            this.CanChangeTemplate = !(ds.ForceDefaultPasswordTemplate && isDefaultTemplate && isUsingDefaultTemplate && !this.isPasswordComplexityFromConnection) || passwordComplexity == null;

            // True for a shared template when the shared option is shown.
            bool svi = this.SelectedPasswordTemplate != null && this.SelectedPasswordTemplate.IsShared && this.showSharedOption;
            
            // Delete needs a named template that is not the default, the complexity entry or the
            // forced default, and that is either local or shared with the shared option shown; the
            // && chain stops at the null check before Name is read.
            this.EnableDeleteTemplate = !(this.SelectedPasswordTemplate == null || this.SelectedPasswordTemplate == AvailablePasswordTemplates[0])
            && !(this.SelectedPasswordTemplate.Name == BusinessResources.Template_PasswordComplexity)
            && !(ds.ForceDefaultPasswordTemplate && isDefaultTemplate && isUsingDefaultTemplate && !this.isPasswordComplexityFromConnection)
            && (!this.SelectedPasswordTemplate.IsShared
                || (svi && this.SelectedPasswordTemplate.IsShared));

			// Adding is allowed only from the built-in default entry outside rule-based mode, and
			// only where a template can be stored, shared or local.
			this.EnableAddTemplate = (this.SelectedPasswordTemplate == AvailablePasswordTemplates[0] && mode != PasswordGeneratorMode.RuleBase) && (this.showSharedOption || PasswordTemplateManager.CanEditLocal);
        }

        private void RefreshPasswordPhonetic()
        {
            // For a null or empty password the current phonetic text is left as it was.
            if (this.SelectedPassword != null && this.SelectedPassword != String.Empty)
            {
                string phonetic;

                // When the helper can't produce a representation, a localized notice is shown
                // instead.
                if (PasswordGeneratorHelper.GetPhoneticRepresentationOfString(this.SelectedPassword, out phonetic))
                {
                    this.TextPhonetic = phonetic;
                }
                else
                {
                    this.TextPhonetic = UIResources.lblThePhoneticRepresentationCannotBeGenerated;
                }
            }
        }

        void GeneratePassword()
        {
            // Observers of selectedPassword are notified around the rebuild of the password list.
            WillChangeValue("selectedPassword");

            PasswordListModel.RemoveAllObjects();

            var selAllPass = new List<BindingNode>();

            // In Pattern mode (value 3), a non-empty pattern is saved to the pattern history and
            // the pattern list is reloaded before generating.
            if (this.Model.PasswordGeneratorModeValue.Value == 3 /* Pattern */)
            {
                if (!String.IsNullOrEmpty(this.Model.Pattern))
                {
                    OptionManager.Options.PasswordGenerator.AddSELROVIAPattern(this.Model.Pattern);
                    LoadPatternList();
                }
            }

            var currConfiguration = new PasswordConfiguration();

            // Uses the same per-mode copy as saving a template, so generated passwords follow the
            // rules a saved template would store.
            this.SetSelectedTabViewInConfigurationData(currConfiguration);

            // Unlike the check in butAdd_Click, this one applies in every mode.
            if (currConfiguration.RequiredChars > currConfiguration.Length)
            {
                MessageBoxHelper.ShowMessage(MsgResources.PasswordLengthMustBeEqualOrGreaterThanTheAmountOfRequiredCharacters, null, null);
                return;
            }

            string[] forbiddenPasswords = null; 

            // The forbidden list is read once per generation, one password per line; without the
            // file nothing is excluded.
            if (File.Exists(FileManager.ForbiddenPasswordFileName))
            {
                forbiddenPasswords = File.ReadAllLines(FileManager.ForbiddenPasswordFileName);
            }

            for (uint i = 0; i < c_PasswordCount; i++)
            {
                string nextPassword;
                var currPasswordEstimation = 0;
                var attempts = 0;

                // Rule-based passwords are generated again until the estimate reaches 60, with at
                // most six tries: attempts runs from 1 to 6 and the loop ends once it exceeds 5.
                // Other modes set the estimate to 60 and run once.
                do
                {
                    attempts++;
                    nextPassword = PasswordGeneratorHelper.Generate(currConfiguration);

                    if (currConfiguration.Mode == PasswordGeneratorMode.RuleBase)
                    {
                        currPasswordEstimation = PasswordQualityHelper.EstimatePasswordWithGoogleMethod(nextPassword);
                    }
                    else
                    {
                        currPasswordEstimation = 60;
                    }
                }
                while (attempts <= 5 && currPasswordEstimation < 60);

                if (!string.IsNullOrEmpty(nextPassword))
                {
                    // Exact matches with the forbidden list are dropped, not generated again, so
                    // each hit leaves the list one entry shorter.
                    if (forbiddenPasswords != null && forbiddenPasswords.Any(forbiddenPassword => nextPassword == forbiddenPassword))
                    {
                        continue;
                    }
                    
                    // Each node keeps the text that SelectedPasswordsChanged reads, plus an
                    // NSString as its content object.
                    var node = new BindingNode(nextPassword);
                    node.ContentObject = nextPassword.ToNSString();

                    selAllPass.Add(node);
                }
            }

            var allPasswords = selAllPass.ToArray();
            // All passwords are inserted in one call after the loop.
            PasswordListModel.InsertObjects(allPasswords);

            DidChangeValue("selectedPassword");
        }

    }
}
