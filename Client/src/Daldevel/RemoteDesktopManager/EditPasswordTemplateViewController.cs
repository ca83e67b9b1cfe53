/*
 * Edits a password generator template stored either locally in the options or shared in the data
 * source. The constructor copies the template into key-value observable properties and into a
 * PasswordConfigurationModel, and it loads the view from the EditPasswordTemplateView nib. On OK,
 * OnBeforeOKClick requires a name and, when adding, rejects a name already in the target store.
 * SavePasswordConfigurationFromControls then builds a new configuration holding only the settings
 * of the chosen generator mode. That configuration replaces the old one in the local options, or
 * is written to the data source after the old template is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditPasswordTemplateViewController")]
    public partial class EditPasswordTemplateViewController : BaseViewController 
    {
        /// <summary>
        /// When true, OK rejects a name already used in the target store; when false, no duplicate
        /// check runs.
        /// </summary>
        private readonly bool isAdd;

        /// <summary>
        /// Chooses the store: the local options when true, the connection data source when false.
        /// </summary>
        private readonly bool isLocal;

        /// <summary>
        /// Captured at construction so the shared template can be deleted under the name it had
        /// when editing began.
        /// </summary>
        private readonly string originalTemplateName;

        /// <summary>
        /// The template passed in; the constructor sets its IsShared flag, and it is the instance
        /// removed or deleted on save.
        /// </summary>
        private readonly PasswordConfiguration passwordConfiguration;

        /// <summary>
        /// Filled on first read of AvailablePassphraseDictionnary and reused afterwards without
        /// reloading.
        /// </summary>
        private NSArray availableDictionary;

        /// <summary>
        /// Starts true and is set to false by the constructor when the editor is opened with
        /// isDetails.
        /// </summary>
        private bool enableDefault = true;

        private string description;

        /// <summary>
        /// Recomputed whenever CustomCharacters is set, and decides whether CustomCharactersMin is
        /// saved or replaced by 0.
        /// </summary>
        private bool enableCustomCharactersPicker;

        /// <summary>
        /// Saved only when expiration is ToCustom; any other expiration mode saves 0.
        /// </summary>
        private int expirationCustomValue;

        /// <summary>
        /// Guid.Empty when the template has no passphrase dictionary.
        /// </summary>
        private Guid selectedDictionaryID = Guid.Empty;

        private bool isExpirationCustomVisible;

        /// <summary>
        /// This and the other minimum counts below are copied into the new configuration only in
        /// Complexity mode.
        /// </summary>
        private int minimumLength;

        private int minimumLowerCase;

        private int minimumNumeric;

        private int minimumSymbols;

        private int minimumUpperCase;

        private Client.Scaffolds.PasswordConfigurationModel model;

        /// <summary>
        /// Null until OK; each OK builds a fresh instance rather than editing the original
        /// template.
        /// </summary>
        private PasswordConfiguration newPasswordConfiguration;

        public EditPasswordTemplateViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EditPasswordTemplateViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The model is built after IsShared is set, so it wraps the template with its shared flag
        /// already updated.
        /// </summary>
        public EditPasswordTemplateViewController(Managers.ConnectionEngine engine, PasswordConfiguration passwordConfigurationTemplate, bool isLocalTemplate, bool isAdd, bool isDetails = false) : base(engine, "EditPasswordTemplateView", NSBundle.MainBundle)
        {
            this.originalTemplateName = passwordConfigurationTemplate.Name;
            this.passwordConfiguration = passwordConfigurationTemplate;
            this.passwordConfiguration.IsShared = !isLocalTemplate;
            this.Model = new Client.Scaffolds.PasswordConfigurationModel(this.Engine, this.passwordConfiguration);
            this.ExpirationCustomValue = passwordConfigurationTemplate.ExpiresAfterCustomValue;
            this.isLocal = isLocalTemplate;
            this.isAdd = isAdd;
            // A missing dictionary ID is stored as Guid.Empty.
            this.selectedDictionaryID = passwordConfigurationTemplate.GetPassphraseDictionaryID() ?? Guid.Empty;

            this.ConfigurationDescription = passwordConfigurationTemplate.Description;
            this.EnableDefault = !isDetails;
            // The complexity minima are copied out of the model here, and on save they are read
            // back from these properties, not from the model.
            this.MinimumLength = this.Model.Complexity.MinimumLengthCount;
            this.MinimumLowerCase = this.Model.Complexity.MinimumLowerCaseCount;
            this.MinimumUpperCase = this.Model.Complexity.MinimumUpperCaseCount;
            this.MinimumSymbols = this.Model.Complexity.MinimumSymbolCount;
            this.MinimumNumeric = this.Model.Complexity.MinimumNumericCount;
        }

        [Export("availablePassphraseDictionnary")]
        private NSArray AvailablePassphraseDictionnary
        {
            get
            {
                // The first read loads the list and later reads reuse it; a list that was already
                // loaded does not change.
                if (this.availableDictionary == null)
                {
                    this.availableDictionary = this.LoadPassphraseDictionary();
                }

                return this.availableDictionary;
            }
        }

        [Export("configurationDescription")]
        private string ConfigurationDescription
        {
            get
            {
                return this.description;
            }
            set
            {
                this.WillChangeValue("configurationDescription");
                this.description = value;
                this.DidChangeValue("configurationDescription");
            }
        }

        [Export("customCharacters")]
        public string CustomCharacters
        {
            // The value lives on the model, so the model and this property always agree.
            get { return this.Model.CustomCharacters; }
            set 
            { 
                this.WillChangeValue("customCharacters");
                this.Model.CustomCharacters = value;
                this.DidChangeValue("customCharacters");

                // Refreshes EnableCustomCharactersPicker after each change; clearing the text
                // turns it off, and 0 is then saved as the custom minimum.
                SetControlStates();
            }
        }

        [Export("enableCustomCharactersPicker")]
        public bool EnableCustomCharactersPicker
        {
            get { return this.enableCustomCharactersPicker; }
            set
            {
                this.WillChangeValue("enableCustomCharactersPicker");
                this.enableCustomCharactersPicker = value;
                this.DidChangeValue("enableCustomCharactersPicker");
            }
        }

        [Export("enableDefault")]
        public bool EnableDefault
        {
            get { return this.enableDefault; }
            set
            {
                this.WillChangeValue("enableDefault");
                this.enableDefault = value;
                this.DidChangeValue("enableDefault");
            }
        }
    
        [Export("expirationCustomValue")]
        private int ExpirationCustomValue
        {
            get { return this.expirationCustomValue; }
            set
            {
                this.WillChangeValue("expirationCustomValue");
                this.expirationCustomValue = value;
                this.DidChangeValue("expirationCustomValue");
            }
        }

        [Export("isExpirationCustomVisible")]
        private bool IsExpirationCustomVisible
        {
            get { return this.isExpirationCustomVisible; }
            set
            {
                this.WillChangeValue("isExpirationCustomVisible");
                this.isExpirationCustomVisible = value;
                this.DidChangeValue("isExpirationCustomVisible");
            }
        }

        [Export("isPAMWarningVisible")]
        private bool IsPAMWarningVisible => Managers.PAMManager.IsSupported(this.Engine);

        [Export("minimumLength")]
        public int MinimumLength
        {
            get { return this.minimumLength; }
            set
            {
                this.WillChangeValue("minimumLength");
                this.minimumLength = value;
                this.DidChangeValue("minimumLength");
            }
        }

        [Export("minimumLowerCase")]
        public int MinimumLowerCase
        {
            get { return this.minimumLowerCase; }
            set
            {
                this.WillChangeValue("minimumLowerCase");
                this.minimumLowerCase = value;
                this.DidChangeValue("minimumLowerCase");
            }
        }

        [Export("minimumNumeric")]
        public int MinimumNumeric
        {
            get { return this.minimumNumeric; }
            set
            {
                this.WillChangeValue("minimumNumeric");
                this.minimumNumeric = value;
                this.DidChangeValue("minimumNumeric");
            }
        }

        [Export("minimumSymbols")]
        public int MinimumSymbols
        {
            get { return this.minimumSymbols; }
            set
            {
                this.WillChangeValue("minimumSymbols");
                this.minimumSymbols = value;
                this.DidChangeValue("minimumSymbols");
            }
        }

        [Export("minimumUpperCase")]
        public int MinimumUpperCase
        {
            get { return this.minimumUpperCase; }
            set
            {
                this.WillChangeValue("minimumUpperCase");
                this.minimumUpperCase = value;
                this.DidChangeValue("minimumUpperCase");
            }
        }

        [Export("model")]
        private Client.Scaffolds.PasswordConfigurationModel Model
        {
            get { return this.model; }
            set
            {
                this.WillChangeValue("model");
                this.model = value;
                this.DidChangeValue("model");
            }
        }

        /// <summary>
        /// Casts the base view, so it throws if the loaded view is not an EditPasswordTemplateView.
        /// </summary>
        public new EditPasswordTemplateView View => (EditPasswordTemplateView)base.View;

        /// <summary>
        /// The outlets are filled from the nib and disposed in ReleaseDesignerOutlets.
        /// </summary>
        [Outlet]
        private NSButton chkBracket { get; set; }

        [Outlet]
        private NSButton chkDigits { get; set; }

        [Outlet]
        private NSButton chkLowerCase { get; set; }

        [Outlet]
        private NSButton chkMinus { get; set; }

        [Outlet]
        private NSButton chkSpace { get; set; }

        [Outlet]
        private NSButton chkSpecial { get; set; }

        [Outlet]
        private NSButton chkUnderline { get; set; }

        [Outlet]
        private NSButton chkUpperCase { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The name comes from the model, which holds what the user edited, not from the
            // original template.
            if (String.IsNullOrEmpty(this.model.Name))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            var dataSource = ConnectionManager.DataSourceSettings;

            // Copies the chosen store's templates into a new list used only for the duplicate
            // check below.
            var Items = this.isLocal ? new SortableBindingList<PasswordConfiguration>(OptionManager.Options.PasswordConfigurationTemplates) : new SortableBindingList<PasswordConfiguration>(dataSource.PasswordConfigurationTemplates);

            // The comparison uses string ==, so it is exact and case-sensitive: "Default" and
            // "default" count as different names.
            if (this.isAdd && Items.Any(t => t.Name == this.model.Name))
            {
                UIManager.ShowErrorMessage(MsgResources.ThisNameAlreadyExists);
                return false;
            }

            // Builds newPasswordConfiguration before either store is written.
            this.SavePasswordConfigurationFromControls();

            if (this.isLocal)
            {
                // Removes the original template object, adds the new one, then saves the options.
                OptionManager.Options.PasswordConfigurationTemplates.Remove(this.passwordConfiguration);
                OptionManager.Options.PasswordConfigurationTemplates.Add(this.newPasswordConfiguration);
                OptionManager.SaveOptions();
            }
            else
            {
                // The original name is put back before the delete, so the data source removes the
                // entry as it was named when the editor opened.
                this.passwordConfiguration.Name = this.originalTemplateName;
                ConnectionManager.DataSource.DeletePasswordTemplate(this.passwordConfiguration);

                // The new template is marked shared and saved, and only then is
                // OfflineManager.Save called, so it runs after both the delete and the save.
                this.newPasswordConfiguration.IsShared = true;
                ConnectionManager.DataSource.SavePasswordTemplate(this.newPasswordConfiguration, true);
                OfflineManager.Save(ConnectionManager.DataSource.Engine);
            }
            return true;
        }

        private void ExpirationOptionChanged()
        {
            // Shows the custom expiration value only while the model's expiration mode is
            // ToCustom.
            this.IsExpirationCustomVisible = this.model.PasswordConfiguration.ExpiresAfter == ExpirationPasswordMode.ToCustom;
        }

        private NSArray LoadPassphraseDictionary()
        {
            // Loads with false first; the reload with true happens only when the template names a
            // dictionary ID that is missing from that first result. For example, a template
            // pointing at ID X absent from the first list triggers the reload, and a template with
            // no ID keeps the first list.
            var loadedDictionary = this.Engine.Context.PassphraseDictionaries(false);

            var selectedConfiguration = this.Model.PasswordConfiguration;

            if (selectedConfiguration.PassphraseDictionaryId.HasValue)
            {
                var guidWasFound = loadedDictionary.Any(loadedEntity => loadedEntity.ID == selectedConfiguration.PassphraseDictionaryId);

                if (!guidWasFound) // The loaded dictionaries might not contain the original reference. We are looking now for all the dictionaries.
                {
                    loadedDictionary = this.Engine.Context.PassphraseDictionaries(true);
                }
            }

            var dictionaryArray = new NSMutableArray();

            foreach (var entity in loadedDictionary)
            {
                // Each entity is wrapped in an NSObject that exports "text", so the entries can
                // sit in an NSArray.
                dictionaryArray.Add(new PopUpPassphraseDictionaryModel(entity));
            }


            return dictionaryArray;
        }

        private void SavePasswordConfigurationFromControls()
        {
            // A new object each time, so any setting the code below does not assign keeps its
            // PasswordConfiguration default.
            this.newPasswordConfiguration = new PasswordConfiguration();

            // The generator mode is cast from the model's selected mode value.
            var mode = (PasswordGeneratorMode)this.model.PasswordGeneratorModeValue.Value;

            this.newPasswordConfiguration.Name = this.model.Name;
            this.newPasswordConfiguration.Description = this.ConfigurationDescription;
            this.newPasswordConfiguration.ExpiresAfter = this.model.PasswordConfiguration.ExpiresAfter;
            // For example, ToCustom with a custom value of 30 saves 30; any other expiration mode
            // saves 0.
            this.newPasswordConfiguration.ExpiresAfterCustomValue = this.newPasswordConfiguration.ExpiresAfter == ExpirationPasswordMode.ToCustom ? this.ExpirationCustomValue : 0;
            
            this.newPasswordConfiguration.Mode = mode;

            // Only the selected mode's settings are copied; values the user set under other modes
            // are dropped. A mode matched by no case keeps only the common fields set above.
            switch (mode)
            {
                case PasswordGeneratorMode.Complexity:
                    this.newPasswordConfiguration.Complexity.MinimumLengthCount = this.MinimumLength;
                    this.newPasswordConfiguration.Complexity.MinimumLowerCaseCount = this.MinimumLowerCase;
                    this.newPasswordConfiguration.Complexity.MinimumUpperCaseCount = this.MinimumUpperCase;
                    this.newPasswordConfiguration.Complexity.MinimumNumericCount = this.MinimumNumeric;
                    this.newPasswordConfiguration.Complexity.MinimumSymbolCount = this.MinimumSymbols;
                    break;
                case PasswordGeneratorMode.Random:
                    this.newPasswordConfiguration.Length = this.model.Length;
                    this.newPasswordConfiguration.IncludeUpperCase = this.model.IncludeUpperCase;
                    this.newPasswordConfiguration.IncludeLowerCase = this.model.IncludeLowerCase;
                    this.newPasswordConfiguration.IncludeDigits = this.model.IncludeDigits;
                    this.newPasswordConfiguration.IncludeMinus = this.model.IncludeMinus;
                    this.newPasswordConfiguration.IncludeUnderline = this.model.IncludeUnderline;
                    this.newPasswordConfiguration.IncludeSpace = this.model.IncludeSpace;
                    this.newPasswordConfiguration.IncludeSpecialChar = this.model.IncludeSpecialChar;
                    this.newPasswordConfiguration.IncludeBrackets = this.model.IncludeBrackets;
                    this.newPasswordConfiguration.IncludeHighAnsi = this.model.IncludeHighAnsi;
                    // A minimum count is kept only when its character class is included; for
                    // example, IncludeDigits false with DigitsMin 2 saves DigitsMin 0.
                    this.newPasswordConfiguration.UpperCaseMin = this.model.IncludeUpperCase ? this.model.UpperCaseMin : 0;
                    this.newPasswordConfiguration.LowerCaseMin = this.model.IncludeLowerCase ? this.model.LowerCaseMin : 0;
                    this.newPasswordConfiguration.DigitsMin = this.model.IncludeDigits ? this.model.DigitsMin : 0;
                    this.newPasswordConfiguration.MinusMin = this.model.IncludeMinus ? this.model.MinusMin : 0;
                    this.newPasswordConfiguration.UnderlineMin = this.model.IncludeUnderline ? this.model.UnderlineMin : 0;
                    this.newPasswordConfiguration.SpaceMin = this.model.IncludeSpace ? this.model.SpaceMin : 0;
                    this.newPasswordConfiguration.SpecialCharMin = this.model.IncludeSpecialChar ? this.model.SpecialCharMin : 0;
                    this.newPasswordConfiguration.BracketsMin = this.model.IncludeBrackets ? this.model.BracketsMin : 0;
                    this.newPasswordConfiguration.HighAnsiMin = this.model.IncludeHighAnsi ? this.model.HighAnsiMin : 0;
                    // When XML compliance is on, the five XML-special characters are appended to
                    // ExcludeCharacters; when it is off, neither field is touched.
                    if (this.model.XmlCompliant)
                    {
                        this.newPasswordConfiguration.XmlCompliant = this.model.XmlCompliant;
                        this.newPasswordConfiguration.ExcludeCharacters += "&<>\'\"";
                    }

                    this.newPasswordConfiguration.CustomCharacters = this.model.CustomCharacters;
                    // The custom minimum is saved only while the picker flag is on; otherwise it
                    // is 0, even if the model holds a count.
                    this.newPasswordConfiguration.CustomCharactersMin = this.EnableCustomCharactersPicker ? this.model.CustomCharactersMin : 0;
                    this.newPasswordConfiguration.CustomExcludeCharacters = this.model.CustomExcludeCharacters;
                    break;

                case PasswordGeneratorMode.Syllables:
                    this.newPasswordConfiguration.Syllables = this.model.Syllables;
                    this.newPasswordConfiguration.Symbols = this.model.Symbols;
                    this.newPasswordConfiguration.Numerics = this.model.Numerics;
                    break;
                case PasswordGeneratorMode.Pattern:
                    this.newPasswordConfiguration.Pattern = this.model.Pattern;
                    this.newPasswordConfiguration.PatternShuffleCharacters = this.model.PatternShuffleCharacters;
                    // Pattern mode also carries the custom excluded characters, as Random mode
                    // does.
                    this.newPasswordConfiguration.CustomExcludeCharacters = this.model.CustomExcludeCharacters;
                    break;
                case PasswordGeneratorMode.Pronounceable:
                    this.newPasswordConfiguration.Length = this.model.Length;
                    // The case-mode value from the model is cast to the PronounceableCaseMode
                    // enum.
                    this.newPasswordConfiguration.PronounceableCaseMode = (PronounceableCaseMode)this.model.PronounceableCaseModeValue.Value;
                    this.newPasswordConfiguration.IncludeDigits = this.model.IncludeDigits;
                    this.newPasswordConfiguration.MorePronounceable = this.model.MorePronounceable;
                    this.newPasswordConfiguration.CustomCharacters = this.model.CustomCharacters;
                    break;

                case PasswordGeneratorMode.Passphrase:
                    this.newPasswordConfiguration.PassphraseLength = this.model.PassphraseLength;
                    this.newPasswordConfiguration.WordSeperator = this.model.WordSeperator;
                    // Capitalization and number-append choices are cast from the model's selected
                    // option values.
                    this.newPasswordConfiguration.PassphraseCapitalizeFirstLetter = (PassphraseCapitalizeFirstLetter)this.model.SelectedCapitalizeOption.Value;
                    this.newPasswordConfiguration.PassphraseAppendNumber = (PassphraseAppendNumber)this.model.SelectedAppendNumberOption.Value;
                    this.newPasswordConfiguration.PassphraseAppendNumberFrequency = this.model.PassphraseAppendNumberFrequency;
                    this.SaveDictionarySelection();
                    break;
            }
        }

        private void SetControlStates()
        {
            // The picker is enabled exactly when the custom characters are neither null nor empty.
            this.EnableCustomCharactersPicker = !String.IsNullOrEmpty(this.CustomCharacters);
        }

        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and cleared only if set, so a second call finds them all
            // null and does nothing.
            if (chkBracket != null)
            {
                chkBracket.Dispose();
                chkBracket = null;
            }

            if (chkDigits != null)
            {
                chkDigits.Dispose();
                chkDigits = null;
            }

            if (chkLowerCase != null)
            {
                chkLowerCase.Dispose();
                chkLowerCase = null;
            }

            if (chkMinus != null)
            {
                chkMinus.Dispose();
                chkMinus = null;
            }

            if (chkSpace != null)
            {
                chkSpace.Dispose();
                chkSpace = null;
            }

            if (chkSpecial != null)
            {
                chkSpecial.Dispose();
                chkSpecial = null;
            }

            if (chkUnderline != null)
            {
                chkUnderline.Dispose();
                chkUnderline = null;
            }

            if (chkUpperCase != null)
            {
                chkUpperCase.Dispose();
                chkUpperCase = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        /// <summary>
        /// Wraps a passphrase dictionary entity as an NSObject for the NSArray built in
        /// LoadPassphraseDictionary, exporting its name under "text"; Id reads the entity's ID.
        /// </summary>
        private class PopUpPassphraseDictionaryModel : NSObject
        {
            public PopUpPassphraseDictionaryModel(PassphraseDictionaryEntity dictionaryEntity) => this.DictionaryEntity = dictionaryEntity;

            public PassphraseDictionaryEntity DictionaryEntity { get; }

            public Guid Id => this.DictionaryEntity.ID;

            [Export("text")]
            private string Text => this.DictionaryEntity.Name;
        }
    }
}
