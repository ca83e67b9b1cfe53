/*
 * Wraps a GTK form widget as a Form-type embedded view, giving its owned handle to the
 * embedded-view base and then attaching the caller's connection.
 */
using Client.ViewModels;
using Daldevel.ARS.ServiceModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Client.Model;
using Daldevel.RemoteDesktopManager.Business.Connectors.Enums;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Helpers;
using Client;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Gtk;

namespace Client.Views.Embedded
{
    public class EmbeddedFormView : BaseEmbeddedView
    {
        /// <summary>
        /// The base gets a result built from a new Connection, normal open mode and the current
        /// recording parameters; the caller's connection is assigned only after the base
        /// constructor has run.
        /// </summary>
        public EmbeddedFormView(Widget form, Connection connection) : base(new EmbeddedConnectionResult(ConnectionType.Form, new Connection(), OpenConnectionMode.Normal, BusinessSessionRecordingParameters.Get()), form.OwnedHandle)
        {
            Connection = connection;
        }
    }
}
