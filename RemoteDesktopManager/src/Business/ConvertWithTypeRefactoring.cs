/*
 * Converts the selected session entries to a connection type picked in a dialog, producing clones
 * that keep the original host and host credentials. IsVisible offers the action only for a
 * non-group, non-root selection of session entries, each of which the user may edit. DoExecute
 * resets state and hands the array to ConvertWithType, which shows the dialog once and builds one
 * clone per input. Only the clones are marked as edited. A null input, a cancelled dialog or a
 * missing type descriptor ends the action with false.
 */
using System.Collections.Generic;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConvertWithTypeRefactoring : RefactoringAction
    {
        public ConvertWithTypeRefactoring()
        {
            Name = "ApplyType";
            Category = BatchActionCategory.Conversion;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.Session, ImagePaletteType.IconUI);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.Session, ImagePaletteType.IconUI);
            Text = UIResources.mnuConvertWithType;
            TextRibbon = UIResources.gbChangeType;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            // Any of these selection states hides the action before the per-connection permission
            // check runs, and so does an empty CurrentConnections.
            if (states == null || states.IsGroupSelected || !states.IsAllSessionType || states.IsRootSelected  || ArrayUtils.IsNullOrEmpty(states.CurrentConnections))
                return false;

            return states.CurrentConnections.All(CanBeConverted);
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            // Reset runs before the null check, so even a rejected call starts from a reset state.
            Reset();

            if (connections == null)
                return false;

            var convertedConnection = ConvertWithType(connections);
            if (convertedConnection == null)
                return false;

            // The converted clones, not the passed-in originals, are what gets marked as edited.
            MarkAsEdited(convertedConnection);

            return true;
        }

        private static bool CanBeConverted(Connection connection)
        {
            // Each connection is checked against its own engine, or the default one, and the
            // CanEdit result is read synchronously.
            return EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection).Result;
        }

        private static Connection[] ConvertWithType(Connection[] connections)
        {
            // The dialog is shown once for the whole batch, so every connection gets the same type
            // and detail ID.
            IConvertWithTypeResult convertWithTypeResult = UIService.ShowRefactoringConvertWithType();
            if (convertWithTypeResult.Canceled)
                return null;

            List<Connection> newConnections = new List<Connection>();

            var connectionTypeDescriptor = convertWithTypeResult.SelectedTypeDescriptor;
            // Both a cancel and a missing descriptor return null, which DoExecute turns into false
            // before anything is marked.
            if (connectionTypeDescriptor == null)
                return null;

            var newType = connectionTypeDescriptor.ConnectionType;
            var newDetailId = convertWithTypeResult.SelectedDetailID;

            foreach (var connection in connections)
            {
                var newConnection = connection.Clone(true, true);

                newConnection.ConnectionType = newType;

                // For Web the detail ID is stored directly as the subtype. For any other type the
                // subtype and add-on properties are cleared first, so nothing of the old type
                // survives, and then the descriptor's sub-template is applied with that ID.
                if (newType == ConnectionType.Web)
                {
                    newConnection.ConnectionSubType = newDetailId;
                }
                else
                {
                    newConnection.ConnectionSubType = string.Empty;
                    newConnection.AddOn.Properties = string.Empty;

                    connectionTypeDescriptor.ApplySubTemplate(newConnection, newDetailId);
                }

                // These are copied from the original after the template is applied, so any value
                // ApplySubTemplate wrote into these four fields is replaced.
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
