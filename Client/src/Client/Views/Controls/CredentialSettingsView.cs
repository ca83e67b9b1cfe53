/*
 * Gtk composite widget, built from a Glade template, that lets the user choose where a
 * connection's credentials come from and, for some sources, which credential entry to use. The
 * useVPN flag given to Load decides whether it edits the connection's own credential fields or its
 * VPN credential fields. Load must run first: it stores the engine, connection and flag, fills the
 * source combo with the modes allowed for that connection and licence, and preselects the mode
 * that GetCredentialSource decodes from the stored identifier. Changing the source mode or the
 * vault reloads the credential list through LoadCredentials and refreshes visibility through
 * SetControlStates, and the settings button opens a browse or edit dialog chosen by mode. Save
 * clears every credential field of the target, then writes the fixed identifier for the selected
 * mode plus any selection, search text, dynamic value or PAM entry that mode uses, all kept in
 * this view between Load, the dialogs and Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Licensing;
using Daldevel.Licensing.Enums;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Helpers;
using Client.Utils;
using Client.Windows.ConnectionSettings;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GtkSharp;

namespace Client.Views.Controls
{
    using UIHelper = Client.Helpers.UIHelper;

    /// <summary>
    /// The [Child] fields below are bound from the widgets of this template in the constructor.
    /// </summary>
    [Template("CredentialSettingsView.glade")]
    [GLib.TypeName("CredentialSettingsView")]
    public class CredentialSettingsView : Grid
    {
        /// <summary>
        /// Model column of cbCredentials that holds the Connection object for each row; every read
        /// of a credential row in this class casts that column to Connection.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;

        [Child]
        private Box boxCreds;

        [Child]
        private Button butClearCredentialDynamicValue;

        /// <summary>
        /// A Label rather than a button: it shows a markup link, and activating that link opens the
        /// dynamic value browser in OnCredentialDynamicParameter.
        /// </summary>
        [Child]
        private Label butCredentialDynamicValue;

        [Child]
        private VaultSelectorButton butCredentialRepository;

        [Child]
        private Button butCredentialSettings;

        [Child]
        private ComboBox cbCredentials;

        [Child]
        private ComboBox cbCredentialSource;

        [Child]
        private Label lblCredentials;

        [Child]
        private Entry txtUserVaultSearch;

        /// <summary>
        /// PAM selection held between Load or BrowsePAMAccount and Save; Save copies these three
        /// values into the connection only when PAM is the selected mode and the view is not in VPN
        /// mode.
        /// </summary>
        private string pamCredentialID;
        private string pamCredentialName;
        private string pamCredentialVaultID;

        /// <summary>
        /// Registers the managed type with GLib once, so the static GType property is set before
        /// any instance is created from the template.
        /// </summary>
        static CredentialSettingsView()
        {
            GType = GLib.Object.RegisterGType(typeof(CredentialSettingsView));
        }

        /// <summary>
        /// The handlers attached below dereference the [Child] fields, so the template is
        /// initialized and its children bound before any handler is attached.
        /// </summary>
        public CredentialSettingsView(IntPtr raw) : base(raw)
        {
            WidgetUtils.InitTemplate(this);
            WidgetUtils.BindTemplateChildren<CredentialSettingsView>(this);

            this.butClearCredentialDynamicValue.Clicked += this.OnClearCredentialDynamicValue;
            this.butCredentialSettings.Clicked += this.OnCredentialSettings;
            this.cbCredentials.Changed += this.OnCredentialChanged;
            this.cbCredentialSource.Changed += this.OnCredentialModeChanged;
            this.butCredentialDynamicValue.ActivateLink += this.OnCredentialDynamicParameter;
            this.butCredentialRepository.OnVaultChanged += this.OnVaultChanged;
        }

        /// <summary>
        /// Raised last in OnCredentialModeChanged, after the credential list and the control states
        /// have been refreshed.
        /// </summary>
        public event EventHandler CredentialSourceChanged;

        public static new GLib.GType GType { get; }

		/// <summary>
		/// Set by Load from the connection's PAM name when PAM is preselected outside VPN mode;
		/// BrowsePAMAccount updates only the private copy, not this property.
		/// </summary>
		public string PamCredentialName { get; set; }


        /// <summary>
        /// Same value as GetCurrentCredentialSourceMode: the selected entry of the source combo,
        /// read with -1 passed to GetSelectedValue.
        /// </summary>
        internal CredentialSourceMode CredentialSourceMode => cbCredentialSource.GetSelectedValue<CredentialSourceMode>(-1);
		
		/// <summary>
		/// Read by Save in the VPN Vault case: empty unless the Vault mode is selected and a
		/// repository is available, otherwise that repository's ID string.
		/// </summary>
		protected string CredentialRepositoryID
		{
			get
			{
				if(CredentialSourceMode != CredentialSourceMode.Vault)
				{
					return string.Empty;
				}

				var repository = this.CredentialRepository;
				if (repository == null)
				{
					return string.Empty;
				}

				return repository.Repository.IDString;
			}

			// Turns an ID string into a FavoriteVaultEntity by looking it up among
			// Engine.Context.Repositories; an empty value clears the repository, and an ID with no
			// match clears it and shows a message that the setting will be lost.
			set
			{
				if(CredentialRepository == null)
				{
					return;
				}
				
				if (string.IsNullOrEmpty(value))
				{
					CredentialRepository = null;
					return;
				}

				var repositoryID = value.ToGuid();
				var repo = Engine.Context.Repositories.FirstOrDefault(r => r.ID == repositoryID);
				if (repo == null)
				{
					CredentialRepository = null;
					UIManager.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToFindTheCredentialsRepositoryThisSettingWillBeLost);
					return;
				}

				var vault = new FavoriteVaultEntity(repo);
				CredentialRepository = vault;
			}
		}

		private Connection Connection { get; set; }

		/// <summary>
		/// Identifier for the selected mode: empty for Inherit, a fixed string for each mode listed
		/// here (the same strings GetCredentialSource decodes), and for Share, Vault and any other
		/// mode the ID of the Connection selected in cbCredentials, or null when no row is active.
		/// For example, Share with a selected row whose ID is G gives G.ToString().
		/// </summary>
		private string CredentialConnectionID
		{
			get
			{
				switch (this.GetCurrentCredentialSourceMode())
				{
					case CredentialSourceMode.Inherit:
						return string.Empty;
					case CredentialSourceMode.None:
						return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					case CredentialSourceMode.KeeperVault:
						return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					case CredentialSourceMode.PasswordAccessVault:
					// Both modes yield the same identifier, which GetCredentialSource reads back
					// as None2.
					case CredentialSourceMode.None2:
						return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					case CredentialSourceMode.Prompt:
						return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
					case CredentialSourceMode.ThycoticVault:
						return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					case CredentialSourceMode.UserCredentialVault:
						return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
					case CredentialSourceMode.PAM:
						return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
					case CredentialSourceMode.AzureKeyVault:
						return "96F36952-FA6D-42DF-BB25-3316A9CD9498";
					default:
						{
							if(!cbCredentials.GetActiveIter(out var iter))
							{
								return null;
							}

							var selectedCredentials = this.cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
							return selectedCredentials?.ID.ToString();
						}
				}
			}
		}

		/// <summary>
		/// Credential identifier the current dynamic value belongs to; Load sets it from the stored
		/// identifier, OnCredentialDynamicParameter sets it when a value is chosen, and in VPN mode
		/// Save drops the dynamic value and description when it no longer matches
		/// CredentialConnectionID.
		/// </summary>
		private string CredentialDynamicConnectionID { get; set; }

		private string CredentialDynamicDescription { get; set; }

		private string CredentialDynamicValue { get; set; }
		private FavoriteVaultEntity CredentialRepository
		{
			get
			{
				var mode = CredentialSourceMode;
				return null;
			}

			set
			{
				var mode = CredentialSourceMode;
			}
		}

		private ConnectionEngine Engine { get; set; }
        /// <summary>
        /// ID string of the Connection selected in cbCredentials, or empty when none is selected;
        /// used as the personal credential for the prompt mode.
        /// </summary>
        private string PersonalCredentialConnectionID => (cbCredentials.GetSelectedValue<Connection>(-1))?.ID.ToString() ?? string.Empty;

        private bool UseVPN { get; set; }

		/// <summary>
		/// Only this view's engine reference is cleared; the vault selector keeps the engine it was
		/// given.
		/// </summary>
		public void ClearEngine(bool doOnEngineChanged = true)
		{
			this.Engine = null;
		}

		/// <summary>
		/// The vault selector button receives the same engine, which it needs before a vault can be
		/// chosen.
		/// </summary>
		public void LoadEngine(ConnectionEngine engine)
		{
			this.Engine = engine;
			this.butCredentialRepository.LoadEngine(engine);
		}

		/// <summary>
		/// Lines up the right edge of lblCredentials with the right edge of another widget once
		/// both have allocations after the next draw, and repeats the alignment whenever that
		/// widget is reallocated. The parent's start margin at that first moment is kept as the
		/// base for every later adjustment.
		/// </summary>
		internal void AlignTo(Widget widget)
		{
			this.DoAfterNextDraw(_ =>
			{
				var baseMargin = widget.Parent.MarginStart;
				AlignWidget(widget, baseMargin);
				widget.SizeAllocated += (o, args) =>
				{
					AlignWidget(widget, baseMargin);
				};
			});
		}

		/// <summary>
		/// Pushes whichever side ends earlier: if the other widget ends further right, this view's
		/// start margin becomes the difference, otherwise the other widget's parent gets baseMargin
		/// plus the difference. For example, a label ending at x=120 and a widget ending at 150
		/// give this view a margin of 30; a widget ending at 100 with baseMargin 6 gives its parent
		/// a margin of 26.
		/// </summary>
		void AlignWidget(Widget widget, int baseMargin)
		{
			var labelEndX = this.lblCredentials.Allocation.X + this.lblCredentials.Allocation.Width;

			var widgetEndX = widget.Allocation.X + widget.Allocation.Width;
			if (widgetEndX == labelEndX)
			{
				return;
			}

			if (widgetEndX > labelEndX)
			{
				this.MarginStart = widgetEndX - labelEndX;
			}
			else
			{
				widget.Parent.MarginStart = baseMargin + labelEndX - widgetEndX;
			} 
		}

		/// <summary>
		/// Engine, Connection and UseVPN must be set before FillCredentialSource, which reads all
		/// three to decide the allowed modes and the preselected one; useVPN picks the VPN fields
		/// at every step.
		/// </summary>
		internal void Load(ConnectionEngine engine, Connection connection, bool useVPN = false)
		{
			this.LoadEngine(engine);

			this.Connection = connection;
			this.UseVPN = useVPN;
			this.CredentialDynamicValue = useVPN ? this.Connection.VPN.CredentialDynamicValue : this.Connection.CredentialDynamicValue;
			this.CredentialDynamicDescription = useVPN ? this.Connection.VPN.CredentialDynamicDescription : this.Connection.CredentialDynamicDescription;

			this.FillCredentialSource(this.cbCredentialSource);
			var credId = useVPN ? this.Connection.VPN.VPNCredentialConnectionID : this.Connection.CredentialConnectionID;
			this.CredentialDynamicConnectionID = credId;
			var repoId = useVPN ? this.Connection.VPN.VPNCredentialRepositoryID : this.Connection.CredentialRepositoryID;
			var mode = this.GetCredentialSource(credId, repoId);
			// For a stored vault selection, the repository ID is parsed into a Guid and the vault
			// selector is pointed at the repository of the engine found for it.
			if (mode == CredentialSourceMode.Vault)
			{
				var guid = repoId.ToGuid();
				var engineVault = EngineCurrencyManager.Engine(engine.DataSource, guid);
				this.butCredentialRepository.Vault = new FavoriteVaultEntity(engineVault.Repository);
			}		
			
			// The mode here is read back from the combo, so it is the one FillCredentialSource
			// preselected; for PAM the stored PAM values are kept for Save and the search box text
			// is left unchanged.
			if (!useVPN && this.GetCurrentCredentialSourceMode() == CredentialSourceMode.PAM)
			{
				this.pamCredentialName = this.PamCredentialName = Connection.PamCredentialName ?? string.Empty;
				this.pamCredentialID = Connection.PamCredentialID;
				this.pamCredentialVaultID = Connection.PamCredentialVaultID;
				return;
			}

			// Null search strings become empty so the Entry text is never set to null.
			this.txtUserVaultSearch.Text = useVPN ? (Connection.VPN.PrivateVaultSearchString ?? string.Empty) : (Connection.CredentialPrivateVaultSearchString ?? string.Empty);
		}

		/// <summary>
		/// Always returns true. Every credential field of the target is cleared first, so only what
		/// the selected mode writes below survives; a mode with no case, such as Inherit, leaves
		/// the identifier empty, which GetCredentialSource reads back as Inherit.
		/// </summary>
		internal bool Save(Connection connectionToSave)
		{
			if (this.UseVPN)
			{
				// In VPN mode the dynamic value and description are discarded when the credential
				// selection changed after they were chosen; they are written back only for Prompt
				// and Share.
				if (this.CredentialDynamicConnectionID != this.CredentialConnectionID)
				{
					this.CredentialDynamicValue = string.Empty;
					this.CredentialDynamicDescription = string.Empty;
				}

				connectionToSave.VPN.VPNCredentialConnectionID = string.Empty;
				connectionToSave.VPN.VPNCredentialRepositoryID = string.Empty;
				connectionToSave.VPN.CredentialDynamicValue = string.Empty;
				connectionToSave.VPN.CredentialDynamicDescription = string.Empty;
				connectionToSave.VPN.PrivateVaultSearchString = string.Empty;
			}
			else
			{
				connectionToSave.CredentialConnectionID = string.Empty;
				connectionToSave.CredentialConnectionSavedPath = string.Empty;
				connectionToSave.CredentialConnectionGroup = string.Empty;
				connectionToSave.PersonalConnectionID = string.Empty;
				connectionToSave.CredentialDynamicValue = string.Empty;
				connectionToSave.CredentialDynamicDescription = string.Empty;
				connectionToSave.CredentialPrivateVaultSearchString = string.Empty;
				connectionToSave.CredentialRepositoryID = string.Empty;
				connectionToSave.CredentialInheritedMode = default;

				connectionToSave.PamCredentialID = string.Empty;
				connectionToSave.PamCredentialName = string.Empty;
				connectionToSave.PamCredentialVaultID = string.Empty;
			}
			
			// Each mode writes its fixed identifier plus whatever extra data that mode needs.
			if (!UseVPN)
			{
			switch (this.GetCurrentCredentialSourceMode())
			{
				case CredentialSourceMode.None:
					connectionToSave.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					break;
				case CredentialSourceMode.KeeperVault:
					connectionToSave.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					break;
				case CredentialSourceMode.ThycoticVault:
					connectionToSave.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					break;
				case CredentialSourceMode.None2:
				case CredentialSourceMode.PasswordAccessVault:
					connectionToSave.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					break;
				case CredentialSourceMode.Prompt:
					connectionToSave.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";

					// Prompt also stores the personal credential chosen in cbCredentials, or empty
					// when nothing is selected.
					var selection = cbCredentials.GetSelectedValue<Connection>(-1);
					connectionToSave.PersonalConnectionID = selection?.ID.ToString() ?? string.Empty;
					connectionToSave.CredentialDynamicValue = this.CredentialDynamicValue;
					connectionToSave.CredentialDynamicDescription = this.CredentialDynamicDescription;
					break;
				case CredentialSourceMode.UserCredentialVault:
					{
						
						connectionToSave.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
						connectionToSave.CredentialPrivateVaultSearchString = this.txtUserVaultSearch.Text;
						break;
					}
				case CredentialSourceMode.Share:
					{
						// With no active row the identifier and saved path stay empty; otherwise
						// the entry's ID and its full name are stored.
						if (this.cbCredentials.GetActiveIter(out var iter))
						{
							var selectedCredentials = this.cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
							connectionToSave.CredentialConnectionID = selectedCredentials?.ID.ToString() ?? string.Empty;
							connectionToSave.CredentialConnectionSavedPath = selectedCredentials?.GetNameFull(Engine) ?? string.Empty;
						}

						connectionToSave.CredentialDynamicValue = this.CredentialDynamicValue;
						connectionToSave.CredentialDynamicDescription = this.CredentialDynamicDescription;
						break;
					}
				case CredentialSourceMode.PAM:
					connectionToSave.CredentialConnectionID = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
					connectionToSave.PamCredentialID = this.pamCredentialID;
					connectionToSave.PamCredentialName = this.pamCredentialName;
					connectionToSave.PamCredentialVaultID = this.pamCredentialVaultID;

					break;
				case CredentialSourceMode.BeyondTrustPasswordSafe:
					connectionToSave.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
					break;
				case CredentialSourceMode.AzureKeyVault:
					connectionToSave.CredentialConnectionID = "96F36952-FA6D-42DF-BB25-3316A9CD9498";
					break;
				// Vault stores the repository chosen in the vault selector together with the
				// selected entry from that repository.
				case CredentialSourceMode.Vault:
					{
						var selectedCredentials = this.cbCredentials.GetSelectedValue<Connection>(-1);

						connectionToSave.CredentialRepositoryID = this.butCredentialRepository.Vault?.IDString ?? string.Empty;

						connectionToSave.CredentialConnectionID = selectedCredentials?.IDString ?? string.Empty;
						connectionToSave.CredentialConnectionSavedPath = selectedCredentials?.GetNameFull(Engine) ?? string.Empty;
						break;
					}
			}
			}
			else
			{
			// VPN branch: modes without a case here leave the VPN identifier empty.
			switch (this.GetCurrentCredentialSourceMode())
			{
				case CredentialSourceMode.None:
					connectionToSave.VPN.VPNCredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					break;
				case CredentialSourceMode.KeeperVault:
					connectionToSave.VPN.VPNCredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					break;
				case CredentialSourceMode.ThycoticVault:
					connectionToSave.VPN.VPNCredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					break;
				case CredentialSourceMode.None2:
					connectionToSave.VPN.VPNCredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					break;
				case CredentialSourceMode.Prompt:
					connectionToSave.VPN.VPNCredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
					connectionToSave.VPN.PersonalConnectionID = this.PersonalCredentialConnectionID;
					connectionToSave.VPN.CredentialDynamicValue = this.CredentialDynamicValue;
					connectionToSave.VPN.CredentialDynamicDescription = this.CredentialDynamicDescription;
					break;
				case CredentialSourceMode.UserCredentialVault:
					{
						connectionToSave.VPN.VPNCredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
						connectionToSave.VPN.PrivateVaultSearchString = this.txtUserVaultSearch.Text;
						break;
					}
				case CredentialSourceMode.Share:
					{
						var selectedCredentials = this.cbCredentials.GetSelectedValue<Connection>(-1);
						connectionToSave.VPN.VPNCredentialConnectionID = selectedCredentials?.IDString ?? string.Empty;
						connectionToSave.VPN.CredentialDynamicValue = this.CredentialDynamicValue;
						connectionToSave.VPN.CredentialDynamicDescription = this.CredentialDynamicDescription;
						break;
					}
				case CredentialSourceMode.Vault:
					{
						// Vault in VPN mode takes its values from CredentialConnectionID and
						// CredentialRepositoryID instead of reading the controls directly.
						connectionToSave.VPN.VPNCredentialConnectionID = this.CredentialConnectionID;
						connectionToSave.VPN.VPNCredentialRepositoryID = this.CredentialRepositoryID;
						break;
					}
			}
			}
			return true;
		}

		/// <summary>
		/// Starts from the default mode list, removes the modes that do not apply, then selects the
		/// mode decoded from the stored identifiers. PAM survives only when the product is
		/// licensed, PAM is supported, the view is not in VPN mode, and the connection is the local
		/// special credential type or passes the PAM applicability check.
		/// </summary>
		protected void FillCredentialSource(ComboBox comboBox)
		{
			var values = CredentialTypeManager.CreateCredentialSourceModeDefault(true);

			if (!RegistrationManager.IsLicensed(Engine, Product.RemoteDesktopManager))
			{
				values.Remove(CredentialSourceMode.PAM);
			}

			if(PAMManager.IsSupported(this.Engine) && !this.UseVPN)
			{
				if(this.Connection.ConnectionType != ConnectionType.LocalSpecialCredential && 
					PAMManager.ConnectionSupportsPamCredentials(this.Engine, this.Connection, PamAvailableApplicationContext.Default, false) != PamApplicationContextVerificationResult.Valid)
				{
					values.Remove(CredentialSourceMode.PAM);
				}
			}
			else
			{
				values.Remove(CredentialSourceMode.PAM);
			}

			// The user credential vault needs a non-private connection and an engine context that
			// supports it; VPN mode removes it as well below.
			if (this.Connection.IsPrivate || !Engine.Context.IsUserVaultSupported)
			{
				values.Remove(CredentialSourceMode.UserCredentialVault);
			}
			
			// Share is removed for private connections, or those whose parent is private, unless
			// the data source setting allows it; global connections that are not templates lose it
			// too.
			if (this.Connection.IsPrivate || this.Connection.TempConnectionData.ParentLegacy?.IsPrivate == true)
			{
				if (!EngineCurrencyManager.DataSourceEngine.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
				{
					values.Remove(CredentialSourceMode.Share);
				}
			}

			// Prompt is offered only for private connections or in VPN mode.
			if (!Connection.IsPrivate && !this.UseVPN)
			{
				values.Remove(CredentialSourceMode.Prompt);
			}

			if (this.Connection.IsGlobal && !this.Connection.IsTemplate)
			{
				values.Remove(CredentialSourceMode.Share);
			}

			if (this.UseVPN)
			{
				values.Remove(CredentialSourceMode.UserCredentialVault);
			}

			var credMode = GetCredentialSource(
				this.UseVPN ? this.Connection.VPN.VPNCredentialConnectionID : this.Connection.CredentialConnectionID,
				this.UseVPN ? this.Connection.VPN.VPNCredentialRepositoryID : this.Connection.CredentialRepositoryID);

			comboBox.PopulateLocalizedFromList(values, value => value == credMode);
		}

		/// <summary>
		/// Inverse of the identifiers written by Save: an empty string is Inherit, each fixed
		/// string maps to its mode, and any other value is an entry ID, read as Vault when a
		/// repository ID comes with it and Share otherwise. Two strings map to None2, and a null
		/// identifier matches no case, so it gives Share or Vault too.
		/// </summary>
		protected CredentialSourceMode GetCredentialSource(string credentialConnectionId, string repoId = null)
		{
			switch (credentialConnectionId)
			{
				case "":
					return CredentialSourceMode.Inherit;
				case "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA":
					return CredentialSourceMode.None;
				case "E2CC9029-CA3A-4308-BA54-16D5029BC8ED":
				case "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF":
					return CredentialSourceMode.None2;
				case "9F3C3BCF-068A-4927-B996-CA52154CAE3B":
					return CredentialSourceMode.KeeperVault;
				case "245A4245-48E7-4DF5-9C4C-11861D8E1F81":
					return CredentialSourceMode.Prompt;
				case "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F":
					return CredentialSourceMode.ThycoticVault;
				case "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC":
					return CredentialSourceMode.UserCredentialVault;
				case "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE":
					return CredentialSourceMode.PAM;
				case "0BCD4B51-1E29-4FCF-9B01-15684E1FA033":
					return CredentialSourceMode.BeyondTrustPasswordSafe;
				case "96F36952-FA6D-42DF-BB25-3316A9CD9498":
					return CredentialSourceMode.AzureKeyVault;
				default:
					{
						if (string.IsNullOrEmpty(repoId))
						{
							return CredentialSourceMode.Share;
						}

						return CredentialSourceMode.Vault;
					}
			}
		}

		/// <summary>
		/// Opens the credential browser over the entries of the selected source, then selects the
		/// returned entry in cbCredentials. Nothing changes when the browser returns null, the
		/// model is not a ListStore, the entry is already active, or no row has its ID.
		/// </summary>
		private void BrowseCredentials()
		{
			var mode = this.GetCurrentCredentialSourceMode();
			var sourceEngine = this.Engine;
			Connection[] credentials;

			// The settings button is only visible in Vault mode once a vault is chosen (see
			// SetControlStates), so Vault is expected to be set here.
			if (mode == CredentialSourceMode.Vault)
			{
				sourceEngine = EngineCurrencyManager.Engine(this.butCredentialRepository.Engine.DataSource, this.butCredentialRepository.Vault.ID);
				credentials = sourceEngine.CredentialsAndCredentialDataEntries;
			}
			else
			{
				// Share browses the shared data source; every other mode reaching here, Prompt
				// included, browses the private vault.
				credentials = mode == CredentialSourceMode.Share ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;
			}

			var result = ActionManager.BrowseCredentials(sourceEngine, credentials, sourceEngine.DataSource.IsSealedLinkedCredentialsSupported);
			if(result != null)
			{
				var model = this.cbCredentials.Model as ListStore;

				if (model == null)
				{
					return;
				}

				if (cbCredentials.GetActiveIter(out var activeIter))
				{
					var connection = (Connection) model.GetValue(activeIter, COMBOBOX_COLUMN_VALUE);
					if(result.ID == connection.ID)
					{
						return;
					}
				}

				int row = 0;
				// IterNthChild fails past the last row, which ends the scan when no row matches.
				while(model.IterNthChild(out var iter, row++))
				{
					var connection = (Connection) model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
					if (result.ID == connection.ID)
					{
						cbCredentials.SetActiveIter(iter);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when PAM is not supported for the engine. The chosen entry's name is shown
		/// in the search box, and its name, ID and repository ID are kept for Save.
		/// </summary>
		private void BrowsePAMAccount()
		{
			if(!PAMManager.IsSupported(this.Engine))
			{
				return;
			}

			_ = ConnectionManager.DataSource;

			var result = PAMManager.SelectPAMCredentialFromPrompt(this.Engine);
			this.txtUserVaultSearch.Text = result.entryName;
			this.pamCredentialName = result.entryName;
			this.pamCredentialID = result.entryID;
			this.pamCredentialVaultID = result.repositoryID;
		}

		/// <summary>
		/// Edits the embedded credentials through a clone turned into a credential entry; only when
		/// the editor is accepted are the clone's credentials assigned back to Connection.
		/// </summary>
		private void EditEmbeddedCredentialEntry()
		{
			var connection = this.Connection.Clone(true, false);
			connection.ConnectionType = ConnectionType.Credential;

			// With no embedded credentials yet, a type picker runs first and its credential type
			// and subtype seed the clone; cancelling it stops here.
			if(this.Connection.Credentials.IsEmptyEmbeddedCredentials)
			{
				using var window = new Windows.AddConnectionWindow(this.Engine)
				{
					IsChildLegacy = false,
					CanLoadImportTypes = false,
					AddConnectionType = AddConnectionType.AddConnection
				};
				
				if(window.Run() != (int) ResponseType.Accept)
				{
					return;
				}

				connection.Credentials.CredentialType = window.SelectedConnection.Credentials.CredentialType;
				connection.Credentials.ConnectionSubType = window.SelectedConnection.Credentials.ConnectionSubType;
			}

			using BaseConnectionSettingsWindow window2 = ConnectionEditorManager.GetEditor(this.Engine, connection, ConnectionOverrideMode.UseTemplatePrivateValues, ConnectionEditMode.Embedded, ConnectionEditMethod.None, false);
			if(window2.Run() != (int) ResponseType.Accept)
			{
				return;
			}
			this.Connection.Credentials = connection.Credentials;
		}

		private CredentialSourceMode GetCurrentCredentialSourceMode()
		{
			return cbCredentialSource.GetSelectedValue<CredentialSourceMode>(-1);
		}

		/// <summary>
		/// Fills cbCredentials from the engine that matches the mode: the shared engine for Share,
		/// the chosen vault's engine, refreshed first, for Vault, and the user engine's credential
		/// entries otherwise. It then preselects the stored entry.
		/// </summary>
		private void LoadCredentials(CredentialSourceMode mode)
		{
			if (mode == CredentialSourceMode.Share)
			{
				UIHelper.LoadCredentialSessions(this.Engine.SharedEngine, this.cbCredentials, null, Connection.ConnectionType != ConnectionType.ConnectionManagerLink, this.Engine.DataSource.IsSealedLinkedCredentialsSupported);
			}
			else if (mode == CredentialSourceMode.Vault)
			{
				ConnectionManager.RefreshConnections(this.butCredentialRepository.Engine);
				UIHelper.LoadCredentialSessions(this.butCredentialRepository.Engine, this.cbCredentials, null, Connection.ConnectionType != ConnectionType.ConnectionManagerLink, this.butCredentialRepository.Engine.DataSource.IsSealedLinkedCredentialsSupported);
			}
			else
			{
				UIHelper.LoadCredentialSessions(this.Engine.UserEngine, this.cbCredentials, this.Engine.UserEngine.CredentialsAndCredentialDataEntries, true, this.Engine.DataSource.IsSealedLinkedCredentialsSupported);
			}

			var engine = mode == CredentialSourceMode.Vault ? this.butCredentialRepository.Engine : this.Engine;

			Predicate<Connection> predicate;
			switch (mode)
			{
				case CredentialSourceMode.Prompt:
					// Prompt matches the stored personal connection ID of the VPN or the
					// connection.
					predicate = cred => cred.ID.ToString() == (this.UseVPN ? this.Connection.VPN.PersonalConnectionID : this.Connection.PersonalConnectionID);
					break;
				case CredentialSourceMode.Share:
				case CredentialSourceMode.Vault:
					// Share and Vault match the stored credential ID.
					predicate = cred => cred.ID.ToString() == (!UseVPN ? this.Connection.CredentialConnectionID : this.Connection.VPN.VPNCredentialConnectionID);
					break;
				default:
					
					// Other modes match by ID in VPN mode, never matching an empty ID, and
					// otherwise by full name against the saved path that Save writes.
					predicate = cred =>
					{
						if (this.UseVPN)
						{
							return !string.IsNullOrEmpty(this.Connection.VPN.VPNCredentialConnectionID) && cred.ID.ToString() == this.Connection.VPN.VPNCredentialConnectionID;
						}

						return cred.GetNameFull(engine) == this.Connection.CredentialConnectionSavedPath;
				
					};
					break;
				}

			this.cbCredentials.SelectValue(predicate);
		}
		
		#region Event

		/// <summary>
		/// The value's owner is forgotten too; SetControlStates then shows the default label and
		/// hides the clear button, since the description is empty.
		/// </summary>
		private void OnClearCredentialDynamicValue(object sender, EventArgs args)
		{
			this.CredentialDynamicValue = string.Empty;
			this.CredentialDynamicDescription = string.Empty;
			this.CredentialDynamicConnectionID = string.Empty;
			this.SetControlStates();
		}

		/// <summary>
		/// Ignores changes that leave no active row; otherwise reports the selected Connection,
		/// null if the row holds none, under the "CredentialSession" key and refreshes the
		/// controls.
		/// </summary>
		private void OnCredentialChanged(object sender, EventArgs args)
		{
			if(!this.cbCredentials.GetActiveIter(out var iter))
			{
				return;
			}

			var connection = this.cbCredentials.Model.GetValue(iter, CredentialSettingsView.COMBOBOX_COLUMN_VALUE) as Connection;
			OptionChangeManager.SignalChanges(this, "CredentialSession", connection);

			this.SetControlStates();
		}

		/// <summary>
		/// Runs before the default link handling and sets RetVal to true so the placeholder href is
		/// not opened. The credential is looked up in the private vault for the prompt identifier
		/// and in the shared data source otherwise; a null or cancelled result leaves the stored
		/// value unchanged.
		/// </summary>
		[GLib.ConnectBefore]
		private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
		{
			CredentialDynamicParameterBrowseResult result;
			args.RetVal = true;
			if (this.CredentialConnectionID == "245A4245-48E7-4DF5-9C4C-11861D8E1F81") // prompt for credentials
			{
				result = CredentialTypeManager.BrowseDynamicValue(this.Engine, this.Connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(this.PersonalCredentialConnectionID), this.CredentialDynamicValue, this.CredentialDynamicDescription);
			}
			else
			{
				result = CredentialTypeManager.BrowseDynamicValue(this.Engine, this.Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(this.CredentialConnectionID), this.CredentialDynamicValue, this.CredentialDynamicDescription);
			}

			if(result == null || !result.Result)
			{
				return;
			}

			this.CredentialDynamicValue = result.Value;
			this.CredentialDynamicDescription = result.Description;
			// Records which identifier the value was chosen for, so a VPN Save can drop it if the
			// selection later changes.
			this.CredentialDynamicConnectionID = this.CredentialConnectionID;
			this.SetControlStates();
		}

		/// <summary>
		/// Only the modes that pick an entry from a list reload cbCredentials; the change is
		/// reported under the VPN or the connection property name depending on UseVPN.
		/// </summary>
		private void OnCredentialModeChanged(object sender, EventArgs args)
		{
			var mode = this.GetCurrentCredentialSourceMode();

			switch (mode)
			{
				case CredentialSourceMode.Share:
				case CredentialSourceMode.Vault:
				case CredentialSourceMode.Prompt:
					this.LoadCredentials(mode);
					break;
			}
			
			var id = UseVPN ? nameof(Connection.VPN.VPNCredentialConnectionID) : nameof(Connection.CredentialConnectionID);
			OptionChangeManager.SignalChanges(this, id, mode);
			this.SetControlStates();

			this.CredentialSourceChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Dispatches the settings button by mode; SetControlStates hides the button for every mode
		/// without a case here.
		/// </summary>
		private void OnCredentialSettings(object sender, EventArgs args)
		{
			var mode = this.GetCurrentCredentialSourceMode();
			switch (mode)
			{
				case CredentialSourceMode.Share:
				case CredentialSourceMode.Prompt:
				case CredentialSourceMode.Vault:
					this.BrowseCredentials();
					break;
				case CredentialSourceMode.None:
					this.EditEmbeddedCredentialEntry();
					break;
				case CredentialSourceMode.KeeperVault:
					ActionManager.EditMyPersonalCredentials(Engine);
					break;
				case CredentialSourceMode.PAM:
					this.BrowsePAMAccount();
					break;
				case CredentialSourceMode.BeyondTrustPasswordSafe:
					ActionManager.EditMyPrivilegedAccount(Engine);
					break;
			}
		}

		/// <summary>
		/// A new vault selection reloads the list from that vault's engine before visibility is
		/// refreshed.
		/// </summary>
		private void OnVaultChanged(object sender, EventArgs args)
		{
			this.LoadCredentials(CredentialSourceMode.Vault);

			this.SetControlStates();
		}

		#endregion

		/// <summary>
		/// Sets visibility for each sub-control from the selected mode: the credential list for
		/// Share, Prompt and Vault once a vault is chosen, the search box for the user vault and
		/// PAM, and boxCreds whenever any of its three children shows. The dynamic-value link is
		/// hidden first and shown again only when a Connection row is active and the mode supports
		/// a dynamic value.
		/// </summary>
		private void SetControlStates()
		{
			var mode = this.GetCurrentCredentialSourceMode();
			
			this.cbCredentials.Visible = mode == CredentialSourceMode.Share || mode == CredentialSourceMode.Prompt || (mode == CredentialSourceMode.Vault && this.butCredentialRepository.Vault != null);
			this.txtUserVaultSearch.Visible = mode == CredentialSourceMode.UserCredentialVault || mode == CredentialSourceMode.PAM;
			this.butCredentialSettings.Visible = mode == CredentialSourceMode.Share || mode == CredentialSourceMode.Prompt || mode == CredentialSourceMode.None || mode == CredentialSourceMode.KeeperVault || mode == CredentialSourceMode.PAM || mode == CredentialSourceMode.BeyondTrustPasswordSafe || (mode == CredentialSourceMode.Vault && this.cbCredentials.Visible);
			this.butCredentialRepository.Visible = mode == CredentialSourceMode.Vault;
			this.butCredentialDynamicValue.Visible = false;
			this.butClearCredentialDynamicValue.Visible = false;

			this.boxCreds.Visible = this.txtUserVaultSearch.Visible || this.butCredentialRepository.Visible || this.cbCredentials.Visible;

			if (!cbCredentials.GetActiveIter(out var iter))
			{
				return;
			}

			var connection =  this.cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
			if(connection == null)
			{
				return;
			}

			// Share asks about the current credential identifier and Prompt about the selected
			// personal entry, with true passed for the prompt case.
			var needDynamicParameter = (mode == CredentialSourceMode.Share && CredentialTypeManager.SupportCredentialDynamicValue(this.Engine, this.CredentialConnectionID)) ||
									   (mode == CredentialSourceMode.Prompt && CredentialTypeManager.SupportCredentialDynamicValue(this.Engine, connection.ID.ToString(), true));
			this.butCredentialDynamicValue.Visible = needDynamicParameter;
			
			var text = UIResources.lblCredentialDynamicValue;
			// The stored description replaces the default label only when the link applies, and
			// only then can it be cleared; it is escaped because it is placed inside Pango markup.
			if (!string.IsNullOrEmpty(this.CredentialDynamicDescription) && needDynamicParameter)
			{
				text = System.Security.SecurityElement.Escape(this.CredentialDynamicDescription);
				this.butClearCredentialDynamicValue.Visible = true;
			}

			// The href is a placeholder; OnCredentialDynamicParameter handles the click and marks
			// it handled.
			this.butCredentialDynamicValue.Markup = $"<a href=\"dummy\">{text}</a>";
		}
    }
}
