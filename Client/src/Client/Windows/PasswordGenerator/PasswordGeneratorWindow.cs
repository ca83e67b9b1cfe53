/*
 * Dialog that previews generated passwords from either a per-mode default configuration or a saved
 * template. The template combo and the mode combo decide which PasswordConfiguration is active.
 * Template and mode change handlers first write the widget values back into the default
 * configuration of the previously active mode, then rebuild a mode-specific view bound to the
 * newly selected configuration. Generate builds a fresh configuration from the current view and
 * fills the list with up to 30 previews; clicking a row shows its phonetic text and strength.
 * Templates are added either to local options or to the shared data source settings, and removal
 * deletes from both places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Helpers;
using Client.Views.Controls;
using Client.Views.PasswordGenerator;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using DialogResult = System.Windows.Forms.DialogResult;
using Pixbuf = Gdk.Pixbuf;
using Window = Gtk.Window;

namespace Client.Windows.PasswordGenerator
{
    public class PasswordGeneratorWindow : BaseModalDialog
    {
        #region Variables

#pragma warning disable 649, 169
        /// <summary>
        /// These widget fields are assigned by builder.Autoconnect(this) in the constructor and are
        /// unset before that call.
        /// </summary>
        [Builder.Object] private readonly Box boxGeneratorModeView;
        [Builder.Object] private readonly Button butAddTemplate;
        [Builder.Object] private readonly Button butRemoveTemplate;
        [Builder.Object] private readonly Button butSelect;
        [Builder.Object] private readonly ComboBox cbMode;
        [Builder.Object] private readonly ComboBox cbTemplate;
        [Builder.Object] private readonly Image imgPasswordGen;
        [Builder.Object] private readonly Image imgAddTemplate;
        [Builder.Object] private readonly Image imgRemoveTemplate;
        /// <summary>
        /// Column 0 holds the localized mode label and column 1 the PasswordGeneratorMode value
        /// read back by SelectedPasswordGeneratorMode.
        /// </summary>
        [Builder.Object] private readonly TreeStore modeStore;
        /// <summary>
        /// Column 0 holds each preview password as a string; SelectedPassword reads it back.
        /// </summary>
        [Builder.Object] private readonly TreeStore passwordStore;
        [Builder.Object] private readonly TreeView passwordTreeView;
        /// <summary>
        /// Column 0 holds the display name and column 1 the PasswordConfiguration object; row 0 is
        /// the built-in default entry in the non-forced layout.
        /// </summary>
        [Builder.Object] private readonly TreeStore templateStore;
        [Builder.Object] private readonly TextView txtViewKeyWords;
#pragma warning restore 649, 169

        private readonly PasswordComplexity complexity;
        private readonly PasswordStrengthEntry passwordStrengthEntry;
        /// <summary>
        /// True when the caller passed a complexity. This adds the Connection entry at template
        /// index 1, selects it on open, and is one of the conditions for
        /// ForceDefaultPasswordTemplate.
        /// </summary>
        private readonly bool isPasswordComplexityFromConnection;
        /// <summary>
        /// Holds one working configuration per mode, created empty in the constructor. It is edited
        /// while no template is selected, so switching modes keeps each mode's values.
        /// </summary>
        private readonly Dictionary<PasswordGeneratorMode, PasswordConfiguration> defaultPasswordConfigurations;
        /// <summary>
        /// The view currently packed into boxGeneratorModeView. It is null for modes without a
        /// dedicated view, such as Memorable, and then only Mode is saved from the controls.
        /// </summary>
        private PasswordGeneratorModeView currentModeView;
        /// <summary>
        /// The mode that was active before the latest combo change. It lets
        /// SavePreviousDefaultPasswordConfiguration write the still-visible view's values into the
        /// right mode's default configuration.
        /// </summary>
        private PasswordGeneratorMode previousPasswordGeneratorMode;
        /// <summary>
        /// True while a real template (index not 0) is selected. It stops widget values from being
        /// written into the per-mode defaults and disables mode editing.
        /// </summary>
        private bool isTemplate;

        /// <summary>
        /// Evaluated once, when the window is built. It requires a data source with supported
        /// security and settings, online mode, and the EditPasswords right. Shared-template
        /// creation and shared-template removal depend on it.
        /// </summary>
        private readonly bool hasDataSourceAccess = ConnectionManager.DataSource != null &&
                                                    ConnectionManager.DataSource.Security != null &&
                                                    ConnectionManager.DataSource.Security.IsSupported &&
                                                    OfflineManager.IsOffline == false &&
                                                    ConnectionManager.DataSource.IsDataSourceSettingsSupported &&
                                                    ConnectionManager.DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.EditPasswords);

        /// <summary>
        /// Number of generation rounds per click. The list can show fewer, because empty or
        /// forbidden results are dropped.
        /// </summary>
        private const int MAX_PREVIEW_PASSWORDS = 30;

        #endregion Variables



        public PasswordGeneratorWindow(bool withSelectButton, PasswordComplexity complexity, ConnectionEngine engine) : this(withSelectButton, complexity, engine, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run first so the widget fields are set before images, stores and combos
        /// are touched below.
        /// </summary>
        private PasswordGeneratorWindow(bool withSelectButton, PasswordComplexity complexity, ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("PasswordGeneratorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.passwordStrengthEntry = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"));
            this.complexity = complexity;
            this.isPasswordComplexityFromConnection = complexity != null;

            this.imgPasswordGen.Pixbuf = ImageResources.RibbonPasswordGeneratorLarge;
            this.imgAddTemplate.Pixbuf = ImageResources.RibbonAddSmall;
            this.imgRemoveTemplate.Pixbuf = ImageResources.RibbonTrashSmall;

            this.butSelect.Visible = withSelectButton;

            this.previousPasswordGeneratorMode = PasswordGeneratorMode.Default;
            this.isTemplate = false;

            this.defaultPasswordConfigurations = new Dictionary<PasswordGeneratorMode, PasswordConfiguration>();
            // Each localized mode gets a row in the mode combo and a blank default configuration.
            // Only the Default row is made active.
            EnumHelper.EachLocalizedValue<PasswordGeneratorMode>((mode, value) =>
            {
                this.defaultPasswordConfigurations.Add(mode, new PasswordConfiguration());
                TreeIter iter = this.modeStore.AppendValues(value, mode);
                if (mode == PasswordGeneratorMode.Default)
                {
                    this.cbMode.SetActiveIter(iter);
                }
            });

            // FillTemplateList resets the template combo to index 0; the next line then moves it
            // to the Connection entry at index 1 when a complexity was supplied.
            this.FillTemplateList();
            this.cbTemplate.Active = this.isPasswordComplexityFromConnection ? 1 : 0;
            // The combo is locked only when the forced default template is both present and the
            // one currently selected.
            this.cbTemplate.Sensitive = !this.ForceDefaultPasswordTemplate;
        }

        #region Public Properties

        /// <summary>
        /// Returns the password in the selected row, or null when no row is selected.
        /// </summary>
        public string SelectedPassword
        {
            get
            {
                if (this.passwordTreeView.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return model.GetValue(iter, 0).ToString();
                }

                return null;
            }
        }

        #endregion Public Properties

        #region Private Properties
        
        /// <summary>
        /// The getter falls back to Default when the combo has no active row. The setter scans the
        /// rows for the matching mode and leaves the selection unchanged if none matches.
        /// </summary>
        private PasswordGeneratorMode SelectedPasswordGeneratorMode
        {
            get
            {
                if (this.cbMode.GetActiveIter(out TreeIter iter))
                {
                    return (PasswordGeneratorMode)this.modeStore.GetValue(iter, 1);
                }

                return PasswordGeneratorMode.Default;
            }
            set
            {
                if (this.modeStore.GetIterFirst(out TreeIter iter))
                {
                    do
                    {
                        if ((PasswordGeneratorMode)this.modeStore.GetValue(iter, 1) == value)
                        {
                            cbMode.SetActiveIter(iter);
                            break;
                        }

                    } while (this.modeStore.IterNext(ref iter));
                }
            }
        }

        /// <summary>
        /// Returns null only for a mode that has no entry; the constructor adds one for every
        /// localized mode.
        /// </summary>
        private PasswordConfiguration SelectedDefaultPasswordConfiguration
        {
            get
            {
                if (this.defaultPasswordConfigurations.TryGetValue(this.SelectedPasswordGeneratorMode, out PasswordConfiguration value))
                {
                    return value;
                }
                return null;
            }
        }

        /// <summary>
        /// Index 0 yields null so that SelectedPasswordConfiguration falls back to the per-mode
        /// default configuration.
        /// </summary>
        private PasswordConfiguration SelectedTemplatePasswordConfiguration
        {
            get
            {
                if (this.cbTemplate.GetActiveIter(out TreeIter iter) && this.cbTemplate.Active != 0)
                {
                    return (PasswordConfiguration)this.templateStore.GetValue(iter, 1);
                }

                return null;
            }
        }

        /// <summary>
        /// A selected template takes priority; otherwise the current mode's default configuration
        /// is used.
        /// </summary>
        private PasswordConfiguration SelectedPasswordConfiguration => this.SelectedTemplatePasswordConfiguration ?? this.SelectedDefaultPasswordConfiguration;

        /// <summary>
        /// All four conditions must hold: the setting is on, the default ID matches a shared
        /// template, that template is the selected one, and the window was opened with a
        /// complexity. These settings come from the current UI engine, while FillTemplateList reads
        /// ConnectionManager.DataSourceSettings.
        /// </summary>
        private bool ForceDefaultPasswordTemplate
        {
            get
            {
                DataSourceSettings settings = EngineCurrencyManager.CurrentUIEngine.DataSourceSettings;
                bool doDefaultPasswordTemplateExist = settings.PasswordConfigurationTemplates.Any(t => t.ID == settings.DefaultPasswordTemplate);
                bool isSelectedTemplateTheDefaultOne = this.SelectedTemplatePasswordConfiguration != null && settings.DefaultPasswordTemplate == this.SelectedTemplatePasswordConfiguration.ID;
                return settings.ForceDefaultPasswordTemplate && doDefaultPasswordTemplateExist && isSelectedTemplateTheDefaultOne && this.isPasswordComplexityFromConnection;
            }
        }
        
        #endregion Private Properties

        #region Events

        /// <summary>
        /// The widget values are stored into the current default configuration first, so the length
        /// check below sees what is on screen. That check applies only to Advanced mode.
        /// </summary>
        private void OnAddTemplate(object sender, EventArgs args)
        {
            this.SavePasswordConfigurationFromControls(this.SelectedDefaultPasswordConfiguration);

            if (this.SelectedDefaultPasswordConfiguration.RequiredChars > this.SelectedDefaultPasswordConfiguration.Length && this.SelectedDefaultPasswordConfiguration.Mode == PasswordGeneratorMode.Advanced)
            {
                UIManager.ShowErrorMessage(MsgResources.PasswordLengthMustBeEqualOrGreaterThanTheAmountOfRequiredCharacters);
                return;
            }

            // The settings could have been changed after the window open
            bool useLocal = true;
            // With data source access and local editing allowed, the user chooses: Yes means
            // local, No means shared, and Cancel aborts. With access but no local editing, the
            // template is shared. Without access, it stays local.
            if (this.hasDataSourceAccess)
            {
                if (PasswordTemplateManager.CanEditLocal)
                {
                    DialogResult dialogResult = UIManager.ShowYesNoCancelMessage(null, MsgResources.DoYouWantToCreateASharedOrLocalTemplate, MsgResources.CreateALocalTemplate, MsgResources.NewSharedTemplate, null, null);
                    if (dialogResult == DialogResult.Cancel)
                    {
                        return;
                    }
                    
                    useLocal = dialogResult == DialogResult.Yes;
                }
                else
                {
                    useLocal = false;
                }
            }

            PasswordGeneratorSaveTemplateWindow templateWindow = new PasswordGeneratorSaveTemplateWindow();
            
            if ((ResponseType)templateWindow.Run() == ResponseType.Ok)
            {
                // Check for a Template with same name
                if (OptionManager.Options.PasswordConfigurationTemplates.Any(passwordConfigurationTemplate => passwordConfigurationTemplate.Name == templateWindow.Value))
                {
                    UIManager.ShowErrorMessage(MsgResources.DuplicateTemplateName);
                    templateWindow.Dispose();
                    return;
                }

                // A new object is filled from the controls so the template does not share state
                // with the per-mode default configuration.
                PasswordConfiguration passwordConfiguration = new PasswordConfiguration();
                this.SavePasswordConfigurationFromControls(passwordConfiguration);
                passwordConfiguration.Name = templateWindow.Value;

                if (useLocal)
                {
                    OptionManager.Options.PasswordConfigurationTemplates.Add(passwordConfiguration);
                    OptionManager.SaveOptions(false);
                }
                else
                {
                    DataSourceSettings settings = ConnectionManager.DataSourceSettings;
                    // IsShared later decides, in SetButRemoveTemplateSensitivity, whether removal
                    // needs data source access.
                    passwordConfiguration.IsShared = true;
                    settings.PasswordConfigurationTemplates.Add(passwordConfiguration);
                    DataSourceManager.SaveDataSourceSettings(ConnectionManager.DataSource, settings);
                }
            }
            templateWindow.Dispose();
            // Refilling the list resets the template combo to index 0.
            this.FillTemplateList();
        }

        private void OnRemoveTemplate(object sender, EventArgs args)
        {
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteThisTemplate))
            {
                return;
            }

            // The loop walks backwards so RemoveAt does not shift unvisited items. It matches by
            // reference and saves options after each removal.
            for (int i = OptionManager.Options.PasswordConfigurationTemplates.Count - 1; i >= 0; --i)
            {
                if (OptionManager.Options.PasswordConfigurationTemplates[i] == SelectedPasswordConfiguration)
                {
                    OptionManager.Options.PasswordConfigurationTemplates.RemoveAt(i);
                    OptionManager.SaveOptions(false);
                }
            }

            // The data source is also asked to delete the same configuration, whether the template
            // was local or shared.
            ConnectionManager.DataSource.DeletePasswordTemplate(this.SelectedPasswordConfiguration);
            this.FillTemplateList();
        }

        /// <summary>
        /// When a template is selected, its configuration is not overwritten here; generation still
        /// reads the current view into a fresh object.
        /// </summary>
        private void OnGenerate(object sender, EventArgs args)
        {
            // Save default password config once before generating passwords
            if (this.cbTemplate.Active == 0)
            {
                this.SavePasswordConfigurationFromControls(this.SelectedDefaultPasswordConfiguration);
            }
                
            this.GeneratePreviewPassword();
        }

        /// <summary>
        /// Nothing is copied when no row is selected.
        /// </summary>
        private void OnCopyClipboard(object sender, EventArgs args)
        {
            string selectedPassword = this.SelectedPassword;
            if (selectedPassword != null)
            {
                ClipboardManager.Copy(selectedPassword);
            }
        }

        private void OnForbiddenPassword(object sender, EventArgs args)
        {
            var popup = new PasswordGeneratorForbiddenWindow();
            popup.Run();
            popup.Dispose();
        }

        /// <summary>
        /// Because SelectedPasswordConfiguration may be a template, the widget values may be
        /// written into that template object in memory.
        /// </summary>
        private void OnClose(object sender, EventArgs args)
        {
            // Save last config if it has not be saved
            this.SavePasswordConfigurationFromControls(this.SelectedPasswordConfiguration);

            this.SaveDefaultPasswordConfigurationsToApplication();
            this.Respond(ResponseType.Close);
            this.Hide();
        }

        /// <summary>
        /// The dialog is hidden rather than disposed, so SelectedPassword stays readable after the
        /// Accept response.
        /// </summary>
        private void OnSelect(object sender, EventArgs args)
        {
            this.SaveDefaultPasswordConfigurationsToApplication();
            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        private void OnTemplateChange(object sender, EventArgs args)
        {
            // This must run before isTemplate changes, so the default view's values are saved only
            // when leaving the default entry.
            this.SavePreviousDefaultPasswordConfiguration();

            if (cbTemplate.Active == 0) // Default Configuration
            {
                this.isTemplate = false;
                this.cbMode.Sensitive = true;
                this.boxGeneratorModeView.Sensitive = true;
                this.butAddTemplate.Sensitive = this.hasDataSourceAccess || PasswordTemplateManager.CanEditLocal;
                this.butRemoveTemplate.Sensitive = false;
                this.cbMode.Active = 0; // Set the default first so we reload defaut controls
            }
            else
            {
                this.isTemplate = true;
                this.cbMode.Sensitive = false;
                this.boxGeneratorModeView.Sensitive = false;
                this.butAddTemplate.Sensitive = false;
                this.SetButRemoveTemplateSensitivity();
            }

            // Setting the mode from the configuration may rebuild the view through the mode combo,
            // and then the configuration's values are loaded into whichever view is current.
            this.SetControlsFromPasswordConfiguration(this.SelectedPasswordConfiguration);
        }

        /// <summary>
        /// The previous mode's values are saved while its view is still packed, and only then is
        /// the box cleared. The new view is bound to SelectedPasswordConfiguration. Memorable and
        /// any other unlisted mode get no view.
        /// </summary>
        private void OnModeChange(object sender, EventArgs args)
        {
            this.SavePreviousDefaultPasswordConfiguration();
            boxGeneratorModeView.ClearWidgets();
            PasswordGeneratorMode selectedMode = this.SelectedPasswordGeneratorMode;

            switch (selectedMode)
            {
                case PasswordGeneratorMode.Default:
                    boxGeneratorModeView.Add(this.currentModeView = new PasswordGeneratorDefaultView(this.SelectedPasswordConfiguration));
                    break;
                case PasswordGeneratorMode.Pattern:
                    boxGeneratorModeView.Add(this.currentModeView = new PasswordGeneratorPatternView(this.SelectedPasswordConfiguration));
                    break;
                case PasswordGeneratorMode.Pronounceable:
                    boxGeneratorModeView.Add(this.currentModeView = new PasswordGeneratorPronounceableView(this.SelectedPasswordConfiguration));
                    break;
                case PasswordGeneratorMode.Readable:
                    boxGeneratorModeView.Add(this.currentModeView = new PasswordGeneratorReadableView(this.SelectedPasswordConfiguration));
                    break;
                case PasswordGeneratorMode.Advanced:
                    boxGeneratorModeView.Add(this.currentModeView = new PasswordGeneratorAdvancedSettingsView(this.SelectedPasswordConfiguration));
                    break;
                default:
                    this.currentModeView = null;
                    break;
            }
            
            // Adding a template is blocked while a template is selected, for Memorable mode, and
            // when neither shared nor local editing is possible.
            this.butAddTemplate.Sensitive = !this.isTemplate && selectedMode != PasswordGeneratorMode.Memorable && (this.hasDataSourceAccess || PasswordTemplateManager.CanEditLocal ); ;
        }

        /// <summary>
        /// Shows the phonetic spelling of the clicked password, or a fixed message when none can be
        /// produced, and updates the strength meter.
        /// </summary>
        private void OnPasswordClick(object sender, EventArgs args)
        {
            if (this.SelectedPassword != null)
            {
                if (PasswordGeneratorHelper.GetPhoneticRepresentationOfString(this.SelectedPassword, out string representation))
                {
                    txtViewKeyWords.Buffer.Text = representation;
                }
                else
                {
                    txtViewKeyWords.Buffer.Text = UIResources.lblThePhoneticRepresentationCannotBeGenerated;
                }
                passwordStrengthEntry.SetPasswordStrength(this.SelectedPassword);
            }
        }

        /// <summary>
        /// Row activation acts as the Select button, but only when that button is shown.
        /// </summary>
        private void OnPasswordSelected(object sender, RowActivatedArgs args)
        {
            if (this.butSelect.Visible)
            {
                butSelect.Click();
            }
        }

        #endregion Events

        #region Private Methods

        /// <summary>
        /// Rebuilds the template combo from shared settings and local options.
        /// </summary>
        private void FillTemplateList()
        {
            this.templateStore.Clear();
            DataSourceSettings settings = ConnectionManager.DataSourceSettings;
            List<PasswordConfiguration> templates = new List<PasswordConfiguration>();

            // Do not apply Forced default template if we open the password generator tool from a connection
            bool forceAFixedPasswordComplexity = this.isPasswordComplexityFromConnection && !PolicyManager.Policy.ApplyForcedPasswordTemplateInPasswordGeneratorTool;

            // The forced layout applies to non-administrators, except when the window was opened
            // from a connection and policy does not extend the forced template to this tool. That
            // layout lists only the default template.
            if (settings.ForceDefaultPasswordTemplate && !string.IsNullOrEmpty(settings.DefaultPasswordTemplate) && !this.Engine.Context.IsAdministrator && !forceAFixedPasswordComplexity)
            {
                // Adding default template
                templates.Add(settings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == ConnectionManager.DataSourceSettings.DefaultPasswordTemplate));
            }
            else
            {
                // In the normal layout, shared and local templates are merged and sorted by name,
                // with the built-in default entry at index 0. For example, shared "B" and local
                // "A" become [Default, A, B].
                templates.AddRange(settings.PasswordConfigurationTemplates);

                if (PasswordTemplateManager.CanEditLocal)
                {
                    templates.AddRange(OptionManager.Options.PasswordConfigurationTemplates);
                }

                // Order after Adding shared and local templates
                templates = templates.OrderBy(o => o.Name).ToList();

                // Adding empty template after sorting
                PasswordConfiguration defaultConfiguration = new PasswordConfiguration { Name = BusinessResources.Template_Default };
                templates.Insert(0, defaultConfiguration);
            }

            // In the case where we received a password complexity ( with the connection ), we need to add a template "Connection" that will have priority over the default
            if (this.isPasswordComplexityFromConnection)
            {
                PasswordConfiguration connectionConfiguration = new PasswordConfiguration { Name = BusinessResources.Template_PasswordComplexity };
                // The Connection entry always goes to index 1. That gives [Default, Connection, A,
                // B] in the normal layout, or [forced template, Connection] in the forced one.
                templates.Insert(1, connectionConfiguration);
            }

            foreach (PasswordConfiguration element in templates)
            {
                this.templateStore.AppendValues(element.Name, element);
            }

            this.cbTemplate.Active = 0;
        }

        private void GeneratePreviewPassword()
        {
            List<string> generatedPasswords = new List<string>();
            if (this.SelectedPasswordGeneratorMode == PasswordGeneratorMode.Pattern && !string.IsNullOrEmpty(this.SelectedPasswordConfiguration.Pattern))
            {
                // The pattern is added to the SELROVIA list before generation, even if the
                // configuration is later rejected. The cast assumes Pattern mode always has a
                // pattern view.
                OptionManager.Options.PasswordGenerator.AddSELROVIAPattern(this.SelectedPasswordConfiguration.Pattern);
                ((PasswordGeneratorPatternView)this.currentModeView).LoadSelroviaPatterns();
            }

            // A fresh object is filled from the current view, so validation and generation never
            // change the stored default configurations or templates.
            PasswordConfiguration passwordConfiguration = new PasswordConfiguration();
            this.SavePasswordConfigurationFromControls(passwordConfiguration);

            // Unlike OnAddTemplate, this length check applies to every mode.
            if (passwordConfiguration.RequiredChars > passwordConfiguration.Length)
            {
                UIManager.ShowErrorMessage(MsgResources.PasswordLengthMustBeEqualOrGreaterThanTheAmountOfRequiredCharacters);
                return;
            }

            // Old results are cleared only after validation passes, so a rejected configuration
            // leaves the previous list visible.
            this.passwordStore.Clear();
            this.passwordStrengthEntry.SetPasswordStrength(string.Empty);
            this.txtViewKeyWords.Buffer.Clear();

            for (int index = 0; index < MAX_PREVIEW_PASSWORDS; index++)
            {
                string generatedPassword;
                int entropyResult;
                
                int generatedAttemptCount = 0;
                // For Memorable mode, the loop regenerates while the quality estimate is below 60.
                // The counter is checked after it is incremented, so at most 6 attempts are made
                // and the last one is kept even if weak. Other modes set 60 and stop after one
                // attempt.
                do
                {
                    generatedAttemptCount++;

                    generatedPassword = PasswordGeneratorHelper.Generate(passwordConfiguration);

                    if (passwordConfiguration.Mode == PasswordGeneratorMode.Memorable)
                    {
                        entropyResult = PasswordQualityHelper.EstimatePasswordWithGoogleMethod(generatedPassword);
                    }
                    else
                    {
                        entropyResult = 60; //entropy is ok;
                    }
                } 
                while (entropyResult < 60 && generatedAttemptCount <= 5);

                // Empty results and exact matches against the forbidden list are skipped; that
                // list is fetched again for each password.
                if (!string.IsNullOrEmpty(generatedPassword) && PasswordQualityHelper.GetForbiddenPasswords().Any(forbiddenPassword => generatedPassword == forbiddenPassword) == false)
                {
                    generatedPasswords.Add(generatedPassword);
                }
            }

            foreach (string element in generatedPasswords)
            {
                this.passwordStore.AppendValues(element); 
            }
        }

        #endregion Private Methods

        #region Configuration

        /// <summary>
        /// This will save the configuration from the widgets into the given password configuration.
        /// </summary>
        private void SavePasswordConfigurationFromControls(PasswordConfiguration passwordConfiguration)
        {
            // With no dedicated view, the only value captured is the selected mode.
            if (this.currentModeView != null)
            {
                this.currentModeView.SaveToPasswordConfiguration(passwordConfiguration);
            }
            else // Default generator
            {
                passwordConfiguration.Mode = this.SelectedPasswordGeneratorMode;
            }
        }

        /// <summary>
        /// This will set the widgets to match the password configuration values
        /// </summary>
        private void SetControlsFromPasswordConfiguration(PasswordConfiguration passwordConfiguration)
        {
            this.SelectedPasswordGeneratorMode = passwordConfiguration.Mode;
            // The view reference is read after the mode is set, so the values go into the view for
            // the configuration's mode if the combo change rebuilt it.
            this.currentModeView?.LoadPasswordConfigurationIntoView(passwordConfiguration);
        }

        private void SavePreviousDefaultPasswordConfiguration()
        {
            // The loop only confirms that the previous mode still has a combo row before writing.
            // Nothing is saved while a template is selected, but the tracked mode is always
            // updated.
            if (this.modeStore.GetIterFirst(out TreeIter iter) && !this.isTemplate)
            {
                do
                {
                    if ((PasswordGeneratorMode)this.modeStore.GetValue(iter, 1) == this.previousPasswordGeneratorMode)
                    {
                        if (!this.defaultPasswordConfigurations.TryGetValue(this.previousPasswordGeneratorMode, out PasswordConfiguration passwordConfiguration))
                        {
                            break;
                        }

                        this.SavePasswordConfigurationFromControls(passwordConfiguration);
                        break;
                    }
                } while (this.modeStore.IterNext(ref iter));
            }

            this.previousPasswordGeneratorMode = this.SelectedPasswordGeneratorMode;
        }

        /// <summary>
        /// Removal is enabled only for a real selected template, never for the Connection entry or
        /// while the default is forced. Shared templates also need data source access.
        /// </summary>
        private void SetButRemoveTemplateSensitivity()
        {
            this.butRemoveTemplate.Sensitive =
                this.isTemplate &&
                this.SelectedTemplatePasswordConfiguration != null && 
                this.SelectedTemplatePasswordConfiguration.Name != BusinessResources.Template_PasswordComplexity &&
                this.ForceDefaultPasswordTemplate == false &&
                (!this.SelectedTemplatePasswordConfiguration.IsShared || this.hasDataSourceAccess); 
        }
        
        private void SaveDefaultPasswordConfigurationsToApplication()
        {
        }
        

        #endregion Configuration
    }
}
