using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// The names under which the other pieces of this class reach its fields: the wrapped entry and the macros
    /// are those of TerminalConnectionMacModel.cs; the private-key flag and the cached enum lists are their own.
    /// </summary>
    public partial class TerminalConnectionMacModel
    {
        private TerminalConnectionMac cd6640f1485045441103803d73dbb1d19 { get => terminalConnectionMac; set => terminalConnectionMac = value; }
        private CommandString[] cc4156bb52fe9a2f77bc5ed62b4518c06 { get => terminalMacros; set => terminalMacros = value; }
        private bool c228875b56966b7657b1e90b7094ec757;
        private NSArray c34ede7877181f0e1f49540a683f5eeeb;
        private NSArray c9fbb1190a41ad13e0b6a1035026d5761;
        private NSArray cbcb463edc76133b8f87e1d50accca7b5;
        private NSArray cc4548d488a141624d016f21d42e2f5c3;
        private NSArray cd3387c3da5bb25b3175dc76c1bae0fb5;
    }
}
