/*
 * Concrete application tool whose Execute has no effect.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ApplicationToolCustom : BaseApplicationTool
    {
        public override void Execute()
        {
        }
    }
}
