/*
 * Describes the Template session tool type and keeps the base flags and category. It returns a new
 * TemplateSessionToolRunner on each CreateRunner call, so runners are never shared.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class TemplateSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public TemplateSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_Template, SessionToolConnectionType.Template, Daldevel.RemoteDesktopManager.Managers.SvgNames.Template) { }

        public override BaseSessionToolRunner CreateRunner()
        {
            return new TemplateSessionToolRunner();
        }
    }
}
