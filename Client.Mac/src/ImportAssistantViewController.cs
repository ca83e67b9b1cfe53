/*
 * Runs a step-by-step import dialog that turns a set of hosts into new connections. The user first
 * chooses how hosts are supplied. Then they either pick computers in a
 * SelectComputerViewController or type a semicolon-separated list. Last, they choose a blank RDP
 * configuration or a saved template. Step state lives in four key-value-coded boolean properties,
 * and the Continue, Go Back and dialog Done buttons are bound to them, so raising the change
 * notifications is what enables or disables each button. On Done, each non-empty host goes through
 * CreateConnection and Kernel.ActionService.AddConnection before the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to Objective-C under this name so the XIB can instantiate it.
    /// </summary>
    [Register("ImportAssistantViewController")]
	public class ImportAssistantViewController : BaseViewController
	{
		/// <summary>
		/// Created once with the controller; AwakeFromNib places its view inside boxHostsList, and
		/// Computers reads its selection when manual selection is active.
		/// </summary>
		private readonly SelectComputerViewController m_selectServerControl = new SelectComputerViewController(true);
		private string m_hostsList = string.Empty;
		private bool m_editImportedSession;
		private bool m_isBlankTemplate = true;
		private bool m_isEnterHostsStep;
		/// <summary>
		/// The wizard starts on the source-choice step; the click handlers keep exactly one of the
		/// four step flags true at any time.
		/// </summary>
		private bool m_isImportSessionFromStep = true;
		private bool m_isSelectHostsStep;
		private bool m_isTemplateStep;
        /// <summary>
        /// True means hosts come from m_selectServerControl, false means they are parsed from
        /// HostsList; SelectedAssistant maps this to 0 or 1 for the UI.
        /// </summary>
        private bool m_isManualSelected = true;
        private NSArrayController m_acTemplateList;
        private NSBox m_boxHostsList;
        private DataTableModel m_templateListModel;
        private NSTableView m_tvTemplateList;
        private NSButton btContinue;
        private NSButton btGoBack;

        #region Constructors

        // Called when created from unmanaged code
        public ImportAssistantViewController(nint handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ImportAssistantViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public ImportAssistantViewController() : base("ImportAssistantView", NSBundle.MainBundle)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

        #endregion

        #region NSOutlet's

        [Outlet]
        NSArrayController acTemplateList
        {
            set { m_acTemplateList = value; }
            get { return m_acTemplateList; }
        }

        [Outlet]
        NSBox boxHostsList
        {
            set { m_boxHostsList = value; }
            get { return m_boxHostsList; }
        }

        [Outlet]
        NSTableView tvTemplateList
        {
            set { m_tvTemplateList = value; }
            get { return m_tvTemplateList; }
        }

        void ReleaseDesignerOutlets()
        {
            if (boxHostsList != null)
            {
                boxHostsList.Dispose();
                boxHostsList = null;
            }

            if (tvTemplateList != null)
            {
                tvTemplateList.Dispose();
                tvTemplateList = null;
            }

            if (acTemplateList != null)
            {
                acTemplateList.Dispose();
                acTemplateList = null;
            }
        }

        #endregion


        /// <summary>
        /// btGoBack and btContinue are only created in AwakeFromNib, so before that this array
        /// holds two nulls.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSButton[] { btGoBack, btContinue };
            }
        }
        
		/// <summary>
		/// Hosts for the current source; the typed list is split but not trimmed or filtered, so
		/// butDoneClick must skip blank entries.
		/// </summary>
		public string[] Computers
		{
			get{
                if (m_isManualSelected)
                    return this.m_selectServerControl.Computers.ToArray();

				if(!String.IsNullOrEmpty(this.HostsList))
				{
					// For example "a; b;;c" yields "a", " b", "" and "c".
					return this.HostsList.Split(";".ToCharArray());
				}

				return new string[]{};
			}
		}

		/// <summary>
		/// Resolves the selected table row to a template through its "Id" column; returns null when
		/// no row is selected, which CreateConnection treats like a blank template.
		/// </summary>
		public Business.Connection CurrentTemplate
		{
			get{
                if (TemplateListModel.CurrentRow == null)
                    return null;

                return TemplateManager.FindTemplate(TemplateListModel.CurrentRow["Id"].ToString());
			}
		}

		/// <summary>
		/// Passed unchanged as the third argument of AddConnection for every imported host.
		/// </summary>
		[Export("editImportedSession")]
		public bool EditImportedSession
		{
			get{
				return this.m_editImportedSession;
			}
			set{
				// Each exported setter wraps the field change in Will/DidChangeValue with the
				// exported key so XIB bindings observing that key refresh.
				this.WillChangeValue("editImportedSession");
				this.m_editImportedSession = value;
				this.DidChangeValue("editImportedSession");
			}
		}

		[Export("hostsList")]
		public string HostsList
		{
			get
			{
				return this.m_hostsList;
			}
			set
			{
				this.WillChangeValue("hostsList");
				this.m_hostsList = value;
				this.DidChangeValue("hostsList");
			}
		}

		[Export("isBlankTemplate")]
		public bool IsBlankTemplate
		{
			get{
				return this.m_isBlankTemplate;
			}
			set{
				this.WillChangeValue("isBlankTemplate");
				this.m_isBlankTemplate = value;
				this.DidChangeValue("isBlankTemplate");
			}
		}

		[Export("isEnterHostsStep")]
		public bool IsEnterHostsStep
		{
			get{
				return this.m_isEnterHostsStep;
			}
			set{
				this.WillChangeValue("isEnterHostsStep");
				this.m_isEnterHostsStep = value;
				this.DidChangeValue("isEnterHostsStep");
			}
		}

		[Export("isImportSessionFromStep")]
		public bool IsImportSessionFromStep
		{
			get{
				return this.m_isImportSessionFromStep;
			}
			set{
				this.WillChangeValue("isImportSessionFromStep");
				this.m_isImportSessionFromStep = value;
				this.DidChangeValue("isImportSessionFromStep");
			}
		}

		[Export("isSelectHostsStep")]
		public bool IsSelectHostsStep
		{
			get{
				return this.m_isSelectHostsStep;
			}
			set{
				this.WillChangeValue("isSelectHostsStep");
				this.m_isSelectHostsStep = value;
				this.DidChangeValue("isSelectHostsStep");
			}
		}

		[Export("isTemplateStep")]
		public bool IsTemplateStep
		{
			get{
				return this.m_isTemplateStep;
			}
			set{
				this.WillChangeValue("isTemplateStep");
				this.m_isTemplateStep = value;
				this.DidChangeValue("isTemplateStep");
			}
		}

		/// <summary>
		/// Radio-style index: 0 selects manual computer selection, any other value selects the
		/// typed hosts list.
		/// </summary>
		[Export("selectedAssistant")]
		public int SelectedAssistant
		{
			get{
                if (this.m_isManualSelected)
					return 0;
				else
					return 1;
			}
			set{
				this.WillChangeValue("selectedAssistant");
				if(value == 0)
					this.m_isManualSelected = true;
				else
					this.m_isManualSelected = false;
				this.DidChangeValue("selectedAssistant");
			}
		}

		/// <summary>
		/// 0 means a blank template, any other value means the template chosen in the list.
		/// </summary>
		[Export("selectedTemplateType")]
		public int SelectedTemplateType
		{
			get{
				if(this.IsBlankTemplate)
					return 0;
				else
					return 1;
			}
			set{
				this.WillChangeValue("selectedTemplateType");
				// Goes through IsBlankTemplate so observers of isBlankTemplate are notified too,
				// nested inside this key's notification.
				if(value == 0)
					this.IsBlankTemplate = true;
				else
					this.IsBlankTemplate = false;
				this.DidChangeValue("selectedTemplateType");
			}
		}

		/// <summary>
		/// Setting this replaces the template list content; LoadTemplates assigns it after the
		/// columns are bound.
		/// </summary>
		[Export("templateListModel")]
		public DataTableModel TemplateListModel
		{
			get{
				return this.m_templateListModel;
			}
			set{
				this.WillChangeValue("templateListModel");
				this.m_templateListModel = value;
				this.DidChangeValue("templateListModel");
			}
		}

		/// <summary>
		/// Hides the base View with the concrete view type so callers get ImportAssistantView
		/// without casting.
		/// </summary>
		public new ImportAssistantView View
		{
			get{
				return (ImportAssistantView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// binding on done button
			DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butDone;
			DialogHost.OKButton.Target = this;
            DialogHost.OKButton.Action = new ObjCRuntime.Selector("butDoneClick:");
            // Done is enabled only on the template step, so connections can't be created before a
            // template choice is reachable.
            DialogHost.OKButton.Bind("enabled".ToNSString(), this, "isTemplateStep", ObjectHelper.NSDictionaryEmpty);

            // continue button
            btContinue = new NSButton(CoreGraphics.CGRect.Empty);
			btContinue.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butContinue;
			btContinue.Target = this;
			btContinue.BezelStyle = NSBezelStyle.Rounded;
			btContinue.Bordered = true;
			btContinue.Font = NSFont.SystemFontOfSize(13);
            btContinue.Action = new ObjCRuntime.Selector("butContinueClick:");
            btContinue.SetButtonType(NSButtonType.MomentaryPushIn);
            // The negate transformer makes Continue enabled on every step except the template
            // step, which is the last one.
            btContinue.Bind("enabled".ToNSString(), this, "isTemplateStep",
                NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));


			// go back
			btGoBack = new NSButton(CoreGraphics.CGRect.Empty);
			btGoBack.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butGoBack;
			btGoBack.Target = this;
			btGoBack.BezelStyle = NSBezelStyle.Rounded;
			btGoBack.Bordered = true;
			btGoBack.Font = NSFont.SystemFontOfSize(13);
            btGoBack.Action = new ObjCRuntime.Selector("butGoBackClick:");
            btGoBack.SetButtonType(NSButtonType.MomentaryPushIn);
            // Go Back is disabled only on the first step, where there is nothing to return to.
            btGoBack.Bind("enabled".ToNSString(), this, "isImportSessionFromStep",
                NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));


            //Add m_selectServerControl to view

            boxHostsList.AddSubview(m_selectServerControl.View);

            // Runs after the outlets and buttons exist, since it binds columns to tvTemplateList
            // and acTemplateList.
            LoadTemplates();
        }

        [Export("butContinueClick:")]
        public void butContinueClick(NSObject sender)
        {
            // The source choice decides the next step: manual selection leads to the select-hosts
            // step, otherwise the enter-hosts step.
            if (IsImportSessionFromStep)
            {
                IsImportSessionFromStep = false;

                if (this.m_isManualSelected)
                    IsSelectHostsStep = true;
                else
                    IsEnterHostsStep = true;
            }
            else if(IsSelectHostsStep || IsEnterHostsStep)
            {
                // Blocks leaving a hosts step with an empty list; for typed input a single empty
                // string still counts as one host here.
                if (Computers.Length == 0)
                {
                    Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.YouHaventProvidedAnyHost);
                    return;
                }
                IsSelectHostsStep = false;
                IsEnterHostsStep = false;
                IsTemplateStep = true;
            }
        }

		[Export("butDoneClick:")]
		public void butDoneClick(NSObject sender)
		{
            // Read once so the host source is evaluated a single time for the whole loop.
            string[] computers = Computers;

            foreach (string host in computers)
			{
				// Whitespace-only or empty entries, such as the "" from a doubled separator, are
				// skipped.
				string trimmed = host.Trim();
				if (!String.IsNullOrEmpty(trimmed))
				{
					string name = null;
					if(!this.m_isManualSelected)
					{
						if (trimmed.Contains(";"))
						{
							string[] parts = trimmed.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
							if (parts.Length > 1)
							{
								name = parts[0];
								trimmed = parts[1];
							}
						}
					}

                    // Every imported connection defaults to the current group of the active
                    // connection source.
                    var connection = CreateConnection(trimmed, ((IConnectionSource)ConnectionManager.CurrentSource).CurrentGroup);
					if(!String.IsNullOrEmpty(name))
					{
						connection.Name = name;
					}
                    bool inserted = Kernel.ActionService.AddConnection(connection, false, this.EditImportedSession);
				}
			}

			// The dialog closes after the loop, whatever AddConnection returned for each host.
			this.DialogHost.Close();
		}

		[Export("butGoBackClick:")]
		public void butGoBackClick(NSObject sender)
		{
			// Mirrors butContinueClick: a hosts step returns to the source choice, and the
			// template step returns to whichever hosts step matches the chosen source.
			if(IsSelectHostsStep || IsEnterHostsStep){
				IsSelectHostsStep = false;
				IsEnterHostsStep = false;
				IsImportSessionFromStep = true;
			} else if(IsTemplateStep){
				IsTemplateStep = false;
				if(this.m_isManualSelected)
					IsSelectHostsStep = true;
				else
					IsEnterHostsStep = true;
            }
        }

		/// <summary>
		/// Builds one connection for a host, either fresh or from the selected template, then fills
		/// any Group, HostWithPort or Name the result left empty.
		/// </summary>
		Business.Connection CreateConnection(string hostWithPort, string group)
		{
			Business.Connection conn;

            // A fresh RDP-configured connection is used when the blank option is chosen or when no
            // template row is selected.
            if (this.m_isBlankTemplate || CurrentTemplate == null)
            {
                conn = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, true);
                conn.HostWithPort = hostWithPort;
            }
            else
            {
                conn = CurrentTemplate.Clone(false, true);

                // The clone is round-tripped through its serialized text so import variables
                // anywhere in it can be replaced with the host by plain string substitution;
                // without variables the clone is kept as is.
                string serialized = SerializationManager.SaveObjectToString(conn);

                if (VariableManager.HasImportVariables(serialized))
                {
                    serialized = VariableManager.ReplaceImportVariables(serialized, hostWithPort);
                    conn = SerializationManager.LoadObjectFromString<Business.Connection>(serialized, false);
                }
            }

			// Template values win; these fallbacks only fill empty fields. For a blank template
			// and host "srv01:3389", Name becomes "srv01:3389".
			if(String.IsNullOrEmpty(conn.Group))
			{
				conn.Group = group;
			}
			if(String.IsNullOrEmpty(conn.HostWithPort))
			{
				conn.HostWithPort = hostWithPort;
			}
			if(String.IsNullOrEmpty(conn.Name))
			{
				conn.Name = hostWithPort;
			}

			return conn;
		}

        void LoadTemplates()
        {
            // Builds the table from every template known to Kernel.TemplateService.
            Core.DataTable dt = UIHelper.GetTemplatesDataTable(Kernel.TemplateService.Templates.ToArray());

            var columns = new ColumnBinding[]
            {
                new ImageColumnBinding()
                {
                    DataPropertyName = "Icon",
                    HeaderText = Daldevel.RemoteDesktopManager.Properties.UIResources.gbType,
                    Name = "Type",
                    Width = 50
                },

                new ColumnBinding()
                {
                    DataPropertyName = "Description",
                    HeaderText = Daldevel.RemoteDesktopManager.Properties.UIResources.gbName,
                    Name = "Name",
                    Width = 450
                },

                new ColumnBinding()
                {
                    DataPropertyName = "Extra",
                    HeaderText = Daldevel.RemoteDesktopManager.Properties.UIResources.gbSource,
                    Name = "Extra",
                    Width = 127
                },
            };


            foreach (var column in columns)
            {
                // Binds each column's DataPropertyName through the array controller so table cells
                // follow the model's rows.
                ModelBinder.BindColumn(tvTemplateList, acTemplateList, column);
            }

            // Assigning through the property raises the templateListModel notification so the
            // bound table shows the rows.
            TemplateListModel = new DataTableModel(dt);
        }



    }
}
