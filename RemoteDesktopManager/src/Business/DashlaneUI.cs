using Daldevel.RemoteDesktopManager.Managers;
using PasswordManagerAccess.Dashlane;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Answers Dashlane's sign-in questions for the program (the client library's IUi), in the context of
    /// the engine it is opened for, when one is given. The library asks nothing more of it here.
    /// </summary>
    public class DashlaneUI : IUi
    {
        public DashlaneUI()
        {
        }

        public DashlaneUI(ConnectionEngine engine)
        {
            Engine = engine;
        }

        public ConnectionEngine Engine { get; }
    }
}
