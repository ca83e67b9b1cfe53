/*
 * Builds a connection's password history from a Hub Personal data source, either from the
 * connection's main password or from one entry of its password list. Both public methods give
 * GetHistories a converter. The converter turns a raw history entry back into a Connection using
 * the parent's data key, then copies the modifier, date and a password. GetHistories fetches the
 * entries, applies the converter and filters the results.
 */
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalPasswordHistorySubDataSource : PasswordHistorySubDataSource
    {
        public override bool AllowClearHistory { get => false; }
        public override bool IsRemote { get => true; }

        /// <summary>
        /// Parent cast with as, so this is null when the parent is some other kind of data source.
        /// </summary>
        protected HubPersonalConnectionDataSource DataSource { get => this.Parent as HubPersonalConnectionDataSource; }

        public override PasswordHistory[] Get(Connection connection)
        {
            return GetHistories(connection, (history) => {
                PasswordHistory item = new PasswordHistory();
                Connection connectionHistory = DaldevelHubPersonalManager.ConvertEntryToConnection(DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(Parent.ID), history.Data);
                // A failed conversion returns an item with none of its fields set here, and
                // GetHistories keeps it only if its Password is non-empty.
                if (connectionHistory == null) { return item; }

                item.ItemID = connectionHistory.ID.ToString();
                item.LoggedModifiedBy = connectionHistory.UpdatedBy;
                item.ModifiedBy = connectionHistory.UpdatedBy;
                item.ModifiedDateTimeString = connectionHistory.UpdateDateTimeString;
                // The password is extracted from the historical snapshot using the Local
                // credential resolve mode.
                item.Password = ConnectionManager.ExtractPassword(connectionHistory, CredentialResolveMode.Local);

                return item;
            });
        }

        public override PasswordHistory[] GetForPasswordList(Connection connection, string passwordListItemId)
        {
            return GetHistories(connection, (history) => {
                PasswordHistory item = new PasswordHistory();
                Connection connectionHistory = DaldevelHubPersonalManager.ConvertEntryToConnection(DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(Parent.ID), history.Data);
                if (connectionHistory == null) { return item; }

                // Matches the password list entry by Id. If the snapshot has no entry with that
                // Id, Password stays null and GetHistories drops the item.
                PasswordListItem matchingPasswordListItem = connectionHistory.Credentials.PasswordList.FirstOrDefault((item) => { return item.Id == passwordListItemId; });
                item.ItemID = connectionHistory.ID.ToString();
                item.LoggedModifiedBy = connectionHistory.UpdatedBy;
                item.ModifiedBy = connectionHistory.UpdatedBy;
                item.ModifiedDateTimeString = connectionHistory.UpdateDateTimeString;
                item.Password = matchingPasswordListItem?.Password;

                return item;
            });
        }

        /// <summary>
        /// Keeps entries in the order the manager returns them and skips empty passwords. An item
        /// is added only when its password differs from the last one added, so passwords A, A, B, A
        /// yield A, B, A.
        /// </summary>
        private PasswordHistory[] GetHistories(Connection connection, Func<EntryHistory, PasswordHistory> convert)
        {
            List<PasswordHistory> histories = new List<PasswordHistory>();
            try
            {
                EntryHistory[] historyEntries = DaldevelHubPersonalLegacyDataSourceManager.GetConnectionHistory(Parent.ID, connection.ID);
                foreach (EntryHistory history in historyEntries)
                {
                    PasswordHistory item = convert(history);

                    if (!string.IsNullOrEmpty(item.Password))
                    {
                        if (histories.Count == 0 || histories.Last().Password != item.Password)
                        {
                            histories.Add(item);
                        }
                    }
                }
                return histories.ToArray();
            }
            catch (HubPersonalApiException e)
            {
                // The failure goes to the parent only if it implements the handler interface, and
                // whatever was collected before it is still returned. Other exception types
                // propagate.
                this.HandleApiException(e);
                return histories.ToArray();
            }
        }

        private void HandleApiException(HubPersonalApiException e)
        {
            if (Parent is IHubPersonalApiExceptionHandler handler) 
                handler.HandleApiException(e);
        }
    }
}
