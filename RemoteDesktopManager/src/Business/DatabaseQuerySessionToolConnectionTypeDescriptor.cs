/*
 * Registers the database query session tool type with its localized name, enum value and SVG icon
 * name, and places it in the Programming category.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DatabaseQuerySessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override BaseSessionToolRunner CreateRunner()
        {
            // This descriptor creates no runner object, and callers get null.
            return null;
        }

        public DatabaseQuerySessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_DatabaseQuery, SessionToolConnectionType.DatabaseQuery, Daldevel.RemoteDesktopManager.Managers.SvgNames.DatabaseQuery) { }

        public override MacroScriptToolCategory Category => MacroScriptToolCategory.Programming;
    }
}
