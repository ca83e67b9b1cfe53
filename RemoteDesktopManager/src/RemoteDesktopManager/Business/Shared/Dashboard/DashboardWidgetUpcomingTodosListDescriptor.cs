/*
 * Builds the dashboard card of upcoming to-dos from data.UpcomingTasks, keeping only those whose
 * linked entry the engine can find. Each item shows the to-do name, the entry's formatted name,
 * the due date when one is set and the assignee's user name. Each item links to the to-do edit
 * action. IsSupported excludes hub and personal hub data sources.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using System.Linq;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetUpcomingTodosListDescriptor : DashboardWidgetListDescriptor
    {
        public DashboardWidgetUpcomingTodosListDescriptor()
        {
            Definition = new DashboardWidgetUpcomingTodosListDefinition();
        }

        public override DashboardEntryCard GenerateList(DashboardWidgetData data)
        {
            // The count given to CanShowWidget is taken before to-dos with no matching entry are
            // dropped, so the card can hold fewer items than were counted.
            var todos = data.UpcomingTasks.Select(item => item.TodoEntity).ToArray();

            if (!CanShowWidget(todos.Length))
            {
                return null;
            }

            var dataSource = data.Engine.DataSource;
            List<DashboardEntryItem> items = new List<DashboardEntryItem>();

            foreach (var x in todos)
            {
                var c = data.Engine.FindConnection(x.ConnectionID);

                // To-dos whose ConnectionID resolves to no entry are skipped, because the entry
                // name is what fills Details.
                if (c is null)
                {
                    continue;
                }

                // A to-do without a due date gets empty date strings instead of a formatted value.
                items.Add(new DashboardEntryItem
                {
                    Title = x.Name,
                    Details = c.GetNameFormatted(),
                    Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.TodosEdit, x.ID.ToString()),
                    Status = new DashboardEntryItemStatus
                    {
                        Name = UIResources.lblDueDate,
                        ClassName = "has-broken", // using "standard" status colors
                        SVGData = ImageResources.GetSvgRaw(SvgNames.Todo, DefaultCounterColor),
                        Date = x.DueDate.HasValue ? HtmlExportManager.GetRowValueDate(x.DueDate, false) : string.Empty,
                        DateAgo = x.DueDate.HasValue ? HtmlExportManager.GetRowValueDateAgo(x.DueDate, true, true) : string.Empty,
                        ByLabel = UIResources.gbAssignedTo,
                        ByUser = dataSource.Context.User.GetUserName(x.AssignedToUserID),
                    }
                });
            }

            return CreateDashboardEntryCard(items.ToArray());
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine ce && !ce.DataSource.IsHub && !ce.DataSource.IsHubPersonal;
        }
    }
}
