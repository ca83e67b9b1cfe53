using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager.Business
{
    [GeneratedCode("wsdl", "4.0.30319.33440")]
    public delegate void GetPasswordCompletedEventHandler(object sender, GetPasswordCompletedEventArgs e);
}
