/*
 * Declares three add-on contracts, each built on IAddOn: an application-wide tool, a session
 * importer that lists items and turns them into sessions in a given group, and a session tool with
 * single and multi-session overloads.
 */
namespace RemoteDesktopManager.AddOn
{
    public interface IApplicationToolAddOn : IAddOn
    {
        string MenuText { get; }

        string SvgName { get; }

        ToolExecuteResult Execute();
    }

    public interface ISessionImportAddOn : IAddOn
    {
        string MenuText { get; }

        ISession[] Import(string currentGroup, ImportItem[] items);

        ImportItem[] ListItem();
    }

    public interface ISessionToolAddOn : IAddOn
    {
        string MenuText { get; }

        bool SupportMultiSelect { get; }

        string SvgName { get; }

        ToolExecuteResult Execute(ISession session);

        ToolExecuteResult[] Execute(ISession[] sessions);

        bool IsEnabled(ISession session);

        bool IsEnabled(ISession[] sessions);
    }
}
