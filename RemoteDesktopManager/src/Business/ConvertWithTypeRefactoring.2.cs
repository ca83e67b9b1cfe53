/*
 * Changes the connection type of each selected session entry to one picked in a dialog. IsVisible
 * applies the same selection and edit-permission checks as the template action. ConvertWithType
 * clones each entry, sets the new type and sub-type, then copies the original's host and
 * credentials back, and DoExecute passes the clones to MarkAsEdited.
 */
using Daldevel.Image;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Themes;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.Collections.Generic;
using Daldevel.Utils;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class ConvertWithTypeRefactoring : RefactoringAction
    {
        public ConvertWithTypeRefactoring()
        {
            Name = "ApplyType";
            Category = BatchActionCategory.Workflow;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.Session);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.Session);
            Text = UIResources.mnuConvertWithType;
            TextRibbon = UIResources.gbChangeType;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states == null) return false;
            if (states.IsGroupSelected) return false;
            if (!states.IsAllSessionType) return false;
            if (states.IsRootSelected) return false;
            if (states.CurrentConnections.IsNullOrEmpty()) return false;
            return states.CurrentConnections.All(CanBeConverted);
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();
            if (connections == null) return false;
            var newConnections = ConvertWithType(connections);
            // Null means the dialog was canceled or no type descriptor was selected.
            if (newConnections == null) return false;
            MarkAsEdited(newConnections);
            return true;
        }

        private static bool CanBeConverted(Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection).Result;
		}

        private static Connection[] ConvertWithType(Connection[] connections)
        {
            IConvertWithTypeResult result = UIService.ShowRefactoringConvertWithType();

            if (result.Canceled) return null;

            var newConnections = new List<Connection>();

            var selectedTypeDescriptor = result.SelectedTypeDescriptor;
            if (selectedTypeDescriptor == null) return null;

            var type = selectedTypeDescriptor.ConnectionType;
            var subType = result.SelectedDetailID;

            foreach (var connection in connections)
            {
                // The original entry is left untouched; only the clone is changed.
                var newConnection = connection.Clone(true, true);
                newConnection.ConnectionType = type;
                if(type == ConnectionType.Group)
                {
                    // For a group, the dialog's detail ID is stored directly as the sub-type.
                    newConnection.ConnectionSubType = subType;
                }
                else
                {
                    // The sub-type and add-on properties are cleared before ApplySubTemplate, so
                    // values from the old type are not left in place unless ApplySubTemplate sets
                    // them again.
                    newConnection.ConnectionSubType = string.Empty;
                    newConnection.AddOn.Properties = string.Empty;
                    selectedTypeDescriptor.ApplySubTemplate(newConnection, subType);
                }
                // Host and credentials are copied back after ApplySubTemplate, so the original
                // values win over anything it set.
                newConnection.Host = connection.Host;
                newConnection.HostUserName = connection.HostUserName;
                newConnection.HostDomain = connection.HostDomain;
                newConnection.HostPassword = connection.HostPassword;
                newConnections.Add(newConnection);
            }

            return newConnections.ToArray();
        }
    }
}
