/*
 * Lets GTK code use an Avalonia private-key certificate editor by forwarding to its view model:
 * the selected certificate type, the edited certificate, a can-save check and loading. Each member
 * allows a null ViewModel: the type falls back to Local, the certificate to null and the can-save
 * check to false, and loading then does nothing.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views;

public class PrivateKeyCertificateSettingsView : AvaloniaWidget<PrivateKeyCertificateSettingsViewModel>
{
    public PrivateKeyCertificateSettingsView(ConnectionEngine engine)
        : base(engine, new PrivateKeyCertificateSettingsViewModel())
    {
    }

    public PrivateKeyCertificateType CurrentCertificateType => ViewModel?.SelectedCertificateType ?? PrivateKeyCertificateType.Local;

    public DataPrivateKeyCertificate PrivateKeyCertificate => ViewModel?.PrivateKeyCertificate;

    public bool CanSaveFromControls()
    {
        return ViewModel?.CanSave() ?? false;
    }

    public void LoadPrivateKeyCertificate(ConnectionEngine engine, DataPrivateKeyCertificate certificate, Connection connection)
    {
        ViewModel?.LoadPrivateKeyCertificate(engine, certificate, connection);
    }
}
