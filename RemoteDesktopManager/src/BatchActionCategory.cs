/*
 * Declares sixteen categories, numbered 0 (General) to 15 (Default). Default is last, so a zero
 * value reads as General.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum BatchActionCategory
    {
        General,
        Web,
        ConvertTo,
        Extractors,
        Template,
        Edit,
        Workflow,
        Tools,
        Conversion,
        Refactoring,
        EditSelection,
        Host,
        Connection,
        Misc,
        Global,
        Default,
    }
}
