/*
 * A modal dialog that shows and changes the security provider of the whole data source, or of one
 * vault when a repository is given. It opens read-only, showing the current provider; UpdateMode
 * switches to edit mode, which shows a provider combo with apply and cancel buttons. In vault mode
 * the data source's provider acts as the inherited base, offered in the combo as the relabelled
 * default provider. Apply configures the chosen provider, asks for confirmation, has the data
 * source reprocess sessions under it, updates cached state, and closes the dialog with Ok.
 */
using System;
using System.Collections.Generic;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Client.Helpers;
using Client.Utils;
using Client.Widgets;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Label = Gtk.Label;

namespace Client.Windows.Select
{
	public class SelectSecurityProviderWindow : BaseModalDialog
	{
		public SelectSecurityProviderWindow(
			ConnectionEngine engine,
			RepositoryEntity repository = null) : this(engine, repository, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Select/SelectSecurityProviderWindow.cs"))
		{ }
		private SelectSecurityProviderWindow(
			ConnectionEngine engine,
			RepositoryEntity repository, 
			Builder builder) : base(engine, builder.GetRawOwnedObject("SelectSecurityProviderWindow"))
		{
			builder.Autoconnect(this);
			
			BuilderHelper.Translate(this);

			this.repository = repository;
			this.isEditMode = false;

			// In vault mode the adapter scoped to the repository becomes what source returns, so
			// configuration and the change both target the vault.
			if (this.isVaultMode)
			{
				this.repositorySourceAdapter = new RepositorySourceAdapter(engine, this.repository.ID, this.repository.Name);
				this.SetCurrentSecurityProvider();
				this.baseSecurityProvider = engine.Context.SecurityProvider.DataSource;
			}
			else
			{
				// With no adapter, source falls back to the data source; with no base provider, no
				// entry is relabelled "Inherited".
				this.currentSecurityProvider = engine.Context.SecurityProvider.DataSource;
				this.baseSecurityProvider = null;
			}

			this.SetControlState();

			this.LoadDataInControls();
        }

        private BaseConnectionDataSource DataSource => this.Engine.DataSource;
        private bool isVaultMode => this.repository != null;

        /// <summary>
        /// The cast gives both operands of ?? the same type.
        /// </summary>
        private IConnectionDataSource source => (IConnectionDataSource)this.repositorySourceAdapter ?? this.DataSource;

		private ISecurityProvider SelectedSecurityProvider
		{
			get
			{
				this.cbSecurityProvider.GetActiveIter(out var iter);
				// Column 1 of the store holds the provider object; column 0 is the display text.
				return (ISecurityProvider)this.securityProviderStore.GetValue(iter, 1);
			}
		}

		private void SetCurrentSecurityProvider()
		{
			// Reads the provider currently in effect from the engine bound to this data source and
			// repository.
			var engine = EngineCurrencyManager.Engine(this.Engine.DataSource, this.repository);
			this.engineSecurityProvider = engine.SecurityProvider;
            this.currentSecurityProvider = this.engineSecurityProvider.Current;
        }

		private void SetControlState()
		{
			// Edit mode shows the combo and apply/cancel; read mode shows the label and change
			// button instead, so only one of the two sets is ever visible.
			this.butApply.Visible = this.cbSecurityProvider.Sensitive = this.butCancel.Visible = this.cbSecurityProvider.Visible = this.isEditMode;
			this.butChangeSecuritySettings.Visible = this.lblCurrentSecurityProvider.Visible = !this.isEditMode;
		}

		private void LoadDataInControls()
		{
			this.LoadSecurityProviders();
			if (this.currentSecurityProvider is null or NoSecurityProvider)
			{
				this.lblCurrentSecurityProvider.Text = this.baseSecurityProvider != null
					? $"{UIResources.lblInherited} ({this.baseSecurityProvider.TranslatedName})"
					: $"{UIResources.lblInherited} ({NoSecurityProvider.Empty.TranslatedName})";
				return;
			}

			this.lblCurrentSecurityProvider.Text = this.currentSecurityProvider.TranslatedName;
		}

		private void LoadSecurityProviders()
		{
			Dictionary<ISecurityProvider, string> comboSource = [];

			foreach (var provider in SecurityProviderManager.Providers)
			{
				// Basic and None are never listed. Default is dropped when the current provider is
				// Default or None, and the legacy shared-password provider is kept only while it
				// is the current one.
				if (provider is BasicSecurityProvider or NoSecurityProvider
					|| (provider is DefaultSecurityProvider && this.currentSecurityProvider is DefaultSecurityProvider or NoSecurityProvider)
					|| (provider is SharedPasswordSecurityProviderLegacy && this.currentSecurityProvider is not SharedPasswordSecurityProviderLegacy))
				{
					continue;
				}

				var providerName = provider.Name;
				// In vault mode the default entry stands for "inherit", and it is remembered so
				// OnApply can recognise that choice by reference.
				if (this.baseSecurityProvider != null && provider is DefaultSecurityProvider)
				{
					defaultSecurityProvider = provider;
					providerName = $"{UIResources.lblInherited} ({this.baseSecurityProvider.TranslatedName})";
				}

				comboSource.Add(provider, providerName);
			}

			// The active row is reset before clearing, then the combo is refilled with the entry
			// whose name matches the current provider selected.
			this.cbSecurityProvider.SetActiveIter(TreeIter.Zero);
			this.securityProviderStore.Clear();
			this.cbSecurityProvider.PopulateFromDictionary(comboSource, x => x.Name == this.currentSecurityProvider?.Name);
		}

		private void OnCancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.DeleteEvent);
			this.Hide();
		}

		private void OnApply(object sender, EventArgs args)
		{
			if (this.SelectedSecurityProvider == null)
			{
				return;
			}

			ISecurityProvider newSecurityProvider;
			SecurityProviderConfigurationResult result = null;

			// Choosing inherit reuses the base provider with no configuration step, so result
			// stays null and Persist is skipped below.
			var isDefaultProvider = this.isVaultMode && this.SelectedSecurityProvider == defaultSecurityProvider;
			if (isDefaultProvider)
			{
				newSecurityProvider = this.baseSecurityProvider;
			}
			else
			{
				newSecurityProvider = SecurityProviderManager.CreateSecurityProvider(this.SelectedSecurityProvider.Name);
				result = newSecurityProvider.Configure(this.source);

				// When configuration does not complete, the dialog stays open with nothing
				// changed.
				if (!result.IsConfigured)
				{
					return;
				}

				this.Engine.SecurityProvider.Reset();
			}

			var message = string.Empty;
			message = $"{string.Format(MsgResources.AllXSessionsWillBeProcessedWithTheNewSecurityProvider, (this.isVaultMode ? UIResources.lblVault : UIResources.lblDataSource).ToLower())}{Environment.NewLine}{MsgResources.PriorToRunningThisProcessPleaseVerifyThatNoOneIsEditingOrAddingAnySession}";

			// An extra warning is added when the data source keeps version history.
			if (this.DataSource.Log.IsVersionHistorySupported)
			{
				message = $"{message}{Environment.NewLine}{Environment.NewLine}{MsgResources.WarningHistoricalSessionHistoryDetailInformationWillNotBeAvailableForCompareOnceYouveAppliedTheNewSecurityProviderSettings}";
			}

			message = $"{message}{Environment.NewLine}{Environment.NewLine}{MsgResources.AreYouReadyToApplyTheNewSecurityProviderSettings}";

			if (!UIManager.ShowYesNoQuestionMessage(message))
			{
				return;
			}

			// The wait indicator is hidden in finally, even if the change throws.
			UIManager.ShowWaitProgress(MsgResources.Loading);

			try
			{
				// When this returns false, nothing inside runs, but the dialog still responds Ok.
				if (this.DataSource.Security.ChangeSecurityProvider(this.source, newSecurityProvider, result, this.isVaultMode ? this.repositorySourceAdapter.RepositoryID : null))
				{
					result?.Persist();
					// Global caches and the main view are refreshed only when this dialog edits
					// the active data source.
					if (this.DataSource == ConnectionManager.DataSource)
					{
						ConnectionManager.RefreshDataSourceSettings();
						OfflineManager.UpdateCurrentOfflineDatasourceSettings(this.Engine);
						ConnectionManager.ResetCache(this.Engine.Context);
						UIManager.FrmMain.RefreshView(false);
					}

					if (this.isVaultMode)
					{
						if (isDefaultProvider)
						{
							// Clearing the stored name and settings makes the vault inherit again,
							// and its current provider is re-read from the engine.
							this.repository.RepositorySettings.SecurityProviderName = null;
							this.repository.RepositorySettings.SecurityProviderSettings = null;
							SetCurrentSecurityProvider();
						}
						else
						{
							this.repository.RepositorySettings.SecurityProviderName = newSecurityProvider.Name;
							// result is non-null here, because this branch ran Configure.
							this.repository.RepositorySettings.SecurityProviderSettings = result.Configuration;
							this.currentSecurityProvider = newSecurityProvider;
						}
					}
					else
					{
						this.currentSecurityProvider = newSecurityProvider;
					}

					this.LoadSecurityProviders();
				}
			}
			finally
			{
				UIManager.HideWaitProgress();
			}

			this.Respond(ResponseType.Ok);
			this.Hide();
		}

		private void OnChangedSecurityProvider(object sender, EventArgs args)
		{
			this.butApply.Sensitive = this.butCancel.Sensitive = true;
			this.imgHelp.Pixbuf = ImageResources.RibbonInformationLarge;

			// The help text comes from a fresh instance of the selected provider, or from the
			// data-source engine's provider when nothing is selected.
			this.lblHelp.Text = this.SelectedSecurityProvider != null
				? SecurityProviderManager.CreateSecurityProvider(this.SelectedSecurityProvider.Name).Description
				: EngineCurrencyManager.DataSourceEngine.Context.SecurityProvider.DataSource.Description;
		}

		private void UpdateMode(object sender, EventArgs args)
		{
			// Each call flips between read and edit mode and repopulates the combo.
			this.isEditMode = !this.isEditMode;
			this.SetControlState();
			this.LoadSecurityProviders();
		}

		[Builder.ObjectAttribute]
		private readonly Button butCancel;
		
		[Builder.ObjectAttribute]
		private readonly Button butApply;
		
		[Builder.ObjectAttribute]
		private readonly Button butChangeSecuritySettings;
		
		[Builder.ObjectAttribute]
		private readonly ComboBox cbSecurityProvider;
		
		[Builder.ObjectAttribute]
		private readonly Image imgHelp;
		
		[Builder.ObjectAttribute]
		private readonly Label lblHelp;
		
		[Builder.ObjectAttribute]
		private readonly Label lblCurrentSecurityProvider;

		[Builder.ObjectAttribute]
		private readonly ListStore securityProviderStore;

		private readonly RepositoryEntity repository;
		private readonly RepositorySourceAdapter repositorySourceAdapter;
		/// <summary>
		/// In vault mode this is the data source's provider and the target of "inherit"; otherwise
		/// it is null.
		/// </summary>
		private readonly ISecurityProvider baseSecurityProvider;
		private ISecurityProvider currentSecurityProvider;
		/// <summary>
		/// Set only while building the combo in vault mode; OnApply compares the selection with it.
		/// </summary>
		private ISecurityProvider defaultSecurityProvider;
		private bool isEditMode;
		private ConnectionEngine.SecurityProviderEngine engineSecurityProvider;
	}
}
