// Members of ActionManager moved whole from a GTK piece: they use no GTK type and the macOS side calls them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Source;
using Daldevel.RemoteDesktopManager.Utilities;
using Daldevel.Utils;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static bool SignInRDMOAccount(bool forceLucidPrompt = false)
        {
            CloudManager.Login(forceLucidPrompt, false);
            UIManager.FrmMain.SetControlStates();
            return CloudManager.IsLogged;
        }

        public static void UpdateDocument(IConnectionSource source)
        {
            if (source.CurrentConnection == null)
            {
                return;
            }

            if (source.CurrentConnection.Document.DocumentDataMode == DocumentDataMode.Link)
            {
                return;
            }

            UIManager.ShowOpenPanel(DocumentTypeService.GetFilter(source.CurrentConnection), false, (filenames) =>
            {
                if (ArrayUtils.IsNullOrEmpty(filenames))
                {
                    return;
                }

                ConnectionManager.UpdateDocument(source.CurrentConnection, filenames[0]);
                source.RefreshView();
            });
        }

        private static void CopyConnectionCustom(Connection connection, int index)
        {
            string credential = string.Empty;
            string credentialName = string.Empty;

            // Index 0 to 2 maps to custom fields 1 to 3; any other index copies an empty string under
            // an empty name.
            switch (index)
            {
                case 0:
                    credential = connection.MetaInformation.GetCustomField1ValueOrSensitive();
                    // A field without a title is named by its default label in the copy record.
                    credentialName = string.IsNullOrEmpty(connection.MetaInformation.CustomField1Title) ? UIResources.gbCustomField1 : connection.MetaInformation.CustomField1Title;
                    break;
                case 1:
                    credential = connection.MetaInformation.GetCustomField2ValueOrSensitive();
                    credentialName = string.IsNullOrEmpty(connection.MetaInformation.CustomField2Title) ? UIResources.gbCustomField2 : connection.MetaInformation.CustomField2Title;
                    break;
                case 2:
                    credential = connection.MetaInformation.GetCustomField3ValueOrSensitive();
                    credentialName = string.IsNullOrEmpty(connection.MetaInformation.CustomField3Title) ? UIResources.gbCustomField3 : connection.MetaInformation.CustomField3Title;
                    break;
            }

            // The copy is recorded and the notification shown only when the clipboard copy succeeds.
            if (ClipboardManager.Copy(credential))
            {
                DataEntryConnectionTypeService.TouchCopyCustomData(connection, credentialName);
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.CustomFieldCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge, false);
            }
        }
    }
}
