/*
 * Stores, updates, deletes and reads connection attachments in a relational database through the
 * parent data source, which supplies parameter creation, the table prefix, TOP/LIMIT fragments and
 * query execution. Each method fills an SQL template's {0} with the table prefix and runs it with
 * parameters built in the order the template's placeholders expect. When
 * IsAttachmentHistorySupported is true, deletes stamp the Modified columns with an UPDATE right
 * before the DELETE in the same batch, and saves write those columns; otherwise saves write
 * UserName and CreationDateTime instead. Reads funnel through DoGetAttachments, DoGetAttachment
 * and LoadAttachmentItem, which deserialize the Data column and decrypt AttachmentData when it was
 * selected. Content bytes pass through EncryptAttachment before being stored and DecryptAttachment
 * after being read.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Utils = Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Database-backed attachment store; every query depends on the parent being a
    /// DatabaseConnectionDataSource.
    /// </summary>
    public class DatabaseAttachmentSubDataSource : AttachmentSubDataSource
    {
        /// <summary>
        /// The `as` cast yields null when Parent is another kind of data source, and every method
        /// here dereferences it without checking.
        /// </summary>
        protected DatabaseConnectionDataSource DataSource => Parent as DatabaseConnectionDataSource;
        #region Overrides

        /// <summary>
        /// Removes every history row for one attachment of one connection; the two positional
        /// placeholders are bound in the order ConnectionID, then AttachmentID.
        /// </summary>
        public override void DeleteAllAttachmentHistory(Guid connectionID, Guid attachmentID)
        {
            const string sql = @"DELETE FROM {0}AttachmentHistory WHERE ConnectionID = ? AND AttachmentID = ?";

            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ConnectionID", connectionID),
                DataSource.CreateParameter("@AttachmentID", attachmentID)
            };

            DataSource.ExecuteNonQuery(string.Format(sql, DataSource.SQLTablePrefix), dbParameters);
        }

        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            // A null item is silently ignored rather than reported.
            if (attachmentItem == null)
                return;

            // Without history support the row is simply deleted by ID.
            if (IsAttachmentHistorySupported == false)
            {
                const string sql = @"DELETE FROM {0}Attachment WHERE ID=?";
                var dbParameters = new[]
                {
                    DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID))
                };
                DataSource.ExecuteNonQuery(string.Format(sql, DataSource.SQLTablePrefix), dbParameters);
            }
            else
            {
                // The UPDATE runs first so the row carries the current modifier and UTC date at
                // the moment it is deleted; both statements share the named @ID parameter.
                const string sql = @"UPDATE {0}Attachment SET ModifiedDate=@ModifiedDate, ModifiedUsername=@ModifiedUsername, ModifiedLoggedUserName=@ModifiedLoggedUserName WHERE ID=@ID;
DELETE FROM {0}Attachment WHERE ID=@ID";
                var dbParameters = new List<IDbDataParameter>();
                dbParameters.AddRange(new[]{
                    DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                    DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)),
                });
                DataSource.ExecuteNonQuery(string.Format(sql, DataSource.SQLTablePrefix), dbParameters.ToArray());
            }
        }

        /// <summary>
        /// Deletes a single history entry by its integer key.
        /// </summary>
        public override void DeleteAttachmentHistory(int historyID)
        {
            const string sql = @"DELETE FROM {0}AttachmentHistory WHERE ID = ?";

            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ID", historyID),
            };

            DataSource.ExecuteNonQuery(string.Format(sql, DataSource.SQLTablePrefix), dbParameters);
        }

        /// <summary>
        /// Runs inside the caller's transaction; an object that is not an IDbTransaction becomes
        /// null through the `as` cast.
        /// </summary>
        public override void DeleteAttachments(Connection connection, object transaction)
        {
            if (IsAttachmentHistorySupported == false)
            {
                const string sql = @"DELETE FROM {0}Attachment WHERE ConnectionID=?";
                var dbParameters = new[]
                {
                    DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID))
                };
                DataSource.ExecuteNonQuery(string.Format(sql, DataSource.SQLTablePrefix), transaction as IDbTransaction, dbParameters, -1);
            }
            else
            {
                // Besides the modifier stamps, IsDeletedByConnection=1 marks these rows as removed
                // together with their connection rather than one by one.
                const string sql = @"UPDATE {0}Attachment SET ModifiedDate=@ModifiedDate, ModifiedUsername=@ModifiedUsername, ModifiedLoggedUserName=@ModifiedLoggedUserName, IsDeletedByConnection=1 WHERE ConnectionID=@ConnectionID;
DELETE FROM {0}Attachment WHERE ConnectionID=@ConnectionID;";
                var dbParameters = new List<IDbDataParameter> {
                    DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                    DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)),
                };
                DataSource.ExecuteNonQuery(string.Format(sql, DataSource.SQLTablePrefix), transaction as IDbTransaction, dbParameters.ToArray(), -1);
            }
        }

        public override SortableBindingList<AttachmentItem> GetAllDocumentationAttachmentsInVaultRespectingSizeConstraint(string repositoryID, int sizeInMB)
        {
            // A missing repository or no offline-documentation support yields an empty list, not
            // null.
            if (string.IsNullOrEmpty(repositoryID) || !DataSource.SupportOfflineDocumentation)
                return new SortableBindingList<AttachmentItem>();

            // Files larger than @MaxSize come back with NULL AttachmentData, so LoadAttachmentItem
            // skips decryption and those items carry only their metadata. The {1} slot is filled
            // with "RepositoryID", producing the @RepositoryID parameter name.
            const string sql = @"SELECT CASE WHEN a.FileSize <= @MaxSize THEN a.AttachmentData ELSE NULL END AS AttachmentData, a.Data
FROM {0}Attachment a INNER JOIN {0}Connections c ON c.ID = a.ConnectionID
WHERE c.RepositoryID = @{1} AND a.PrivateSubType = @PrivateSubType;";            

            var dbParameters = new[]
            {
                DataSource.CreateParameter("@RepositoryID", DataSource.GetGuidDBValue(repositoryID, ConnectionDefinitionManager.DefaultRepositoryID)),
                DataSource.CreateParameter("@PrivateSubType", PrivateAttachmentType.OfflineDocumentation.ToString()),
                DataSource.CreateParameter("@MaxSize", sizeInMB * 1024 * 1024)
            };
            return DoGetAttachments(string.Format(sql, DataSource.SQLTablePrefix, "RepositoryID"), dbParameters);
        }

        /// <summary>
        /// Returns only non-private attachments; a null connection gives null rather than an empty
        /// list.
        /// </summary>
        public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            if (connection == null)
                return null;

            // Only Data is selected, so the returned items hold metadata without decrypted
            // content.
            const string sql = @"SELECT Data FROM {0}Attachment WHERE ConnectionID = ? AND IsPrivate = 0";
            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID))
            };

            return DoGetAttachments(string.Format(sql, DataSource.SQLTablePrefix), dbParameters);
        }

        public override AttachmentItem GetAttachmentWithDataByID(string attachmentID)
        {
            // Requires both general attachment support and offline-documentation support;
            // otherwise null.
            if (!IsSupported || !DataSource.SupportOfflineDocumentation)
                return null;

            if (string.IsNullOrEmpty(attachmentID))
                return null;

            // {1} takes the dialect's TOP fragment, limiting the result to one row on databases
            // that use that syntax.
            const string sql = @"SELECT {1} Data, AttachmentData FROM {0}Attachment WHERE ID = ?";

            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentID))
            };

            return DoGetAttachment(string.Format(sql, DataSource.SQLTablePrefix, DataSource.SQLTop(1)), dbParameters);
        }

        /// <summary>
        /// Fetches the newest private attachment of the given sub type for a connection, as
        /// metadata only.
        /// </summary>
        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
        {
            // Both a TOP fragment ({1}) and a trailing LIMIT fragment ({2}) are supplied, so
            // whichever one the database dialect uses restricts the result to the newest row.
            const string sqlString = @"SELECT {1} Data FROM {0}Attachment WHERE ConnectionID=? AND IsPrivate=1 AND PrivateSubType =? ORDER BY CreationDate DESC{2}";
            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connectionID)),
                DataSource.CreateParameter("@PrivateSubType", AttachmentManager.ToPrivateAttachmentTypeString(privateSubType)),
            };
            // ExecuteScalar returns the first column of the first row, here the serialized Data
            // text.
            var result = DataSource.ExecuteScalar<string>(string.Format(sqlString, DataSource.SQLTablePrefix, DataSource.SQLTop(1), DataSource.SQLLimit(1)), dbParameters);

            // No matching row, or empty Data, means no embedded attachment.
            if (string.IsNullOrEmpty(result))
                return null;

            return result.LoadObjectFromString<AttachmentItem>(false);
        }

        /// <summary>
        /// Same newest-first lookup as GetEmbeddedAttachment, but takes the sub type as a raw
        /// string and goes through DoGetAttachments.
        /// </summary>
        public override AttachmentItem GetLastPrivateAttachment(Connection connection, string privateSubType)
        {
            if (connection == null)
                return null;

            const string sql = @"SELECT {1} Data FROM {0}Attachment WHERE ConnectionID = ? AND IsPrivate = 1 AND PrivateSubType = ? ORDER BY CreationDate DESC{2}";
            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)),
                DataSource.CreateParameter("@PrivateSubType", privateSubType),
            };
            var result = DoGetAttachments(string.Format(sql, DataSource.SQLTablePrefix, DataSource.SQLTop(1), DataSource.SQLLimit(1)), dbParameters);
            // An empty result gives null; otherwise the first row is the most recent by
            // CreationDate.
            if (result.Count == 0)
                return null;

            return result[0];
        }

        /// <summary>
        /// Unlike GetLastPrivateAttachment, the enum sub type is converted through
        /// AttachmentManager before binding.
        /// </summary>
        public override SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            if (connection == null)
                return null;

            const string sql = @"SELECT Data FROM {0}Attachment WHERE ConnectionID = ? AND IsPrivate = 1 AND PrivateSubType = ?";
            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)),
                DataSource.CreateParameter("@PrivateSubType", AttachmentManager.ToPrivateAttachmentTypeString(privateSubType)),
            };

            return DoGetAttachments(string.Format(sql, DataSource.SQLTablePrefix), dbParameters);
        }

        /// <summary>
        /// Inserts a new attachment with its content; null item or data makes this a no-op.
        /// </summary>
        public override void SaveAttachment(AttachmentItem attachmentItem, byte[] data)
        {
            if (attachmentItem == null || data == null)
                return;

            base.SaveAttachment(attachmentItem, data);

            // For an existing ID only the metadata is rewritten through the overload below, and
            // the passed bytes are not stored on that path.
            if (AttachmentExists(attachmentItem.ID))
            {
                SaveAttachment(attachmentItem);
                return;
            }

            // These are set before encryption and before SaveObjectToString, so the serialized
            // Data column includes them.
            attachmentItem.CreatedBy = SecurityManager.CurrentWindowsUserName;
            attachmentItem.CreationDate = DateTime.UtcNow;
            // Size keeps the plain length, while the FileSize column below receives the encrypted
            // length.
            attachmentItem.Size = data.Length;
            byte[] encryptedData = EncryptAttachment(attachmentItem, data);

            // Placeholders are positional, so parameters must be added in exactly the column
            // order; with history support {1} and {2} append three extra columns and three more
            // placeholders.
            var sql = @"INSERT INTO {0}Attachment (ID, ConnectionID, Data, Description, CreationDateTime, CreationDate, UserName, AttachmentData, FileSize, Flags, GroupName, IsPrivate, HistoryID, PrivateSubType{1}) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?{2})";
            if (IsAttachmentHistorySupported)
                sql = string.Format(sql, DataSource.SQLTablePrefix, ", ModifiedDate, ModifiedUsername, ModifiedLoggedUserName", ",?,?,?");
            else
                sql = string.Format(sql, DataSource.SQLTablePrefix, string.Empty, string.Empty);

            var dbParameters = new List<IDbDataParameter>();
            // Fourteen parameters matching the fourteen base columns, in the same order.
            dbParameters.AddRange(new[]{
                DataSource.CreateParameter("@ID", attachmentItem.ID),
                DataSource.CreateParameter("@ConnectionID", attachmentItem.ConnectionID),
                DataSource.CreateParameter("@Data", attachmentItem.SaveObjectToString()),
                DataSource.CreateParameter("@Description", attachmentItem.Description.ToDBString()),
                DataSource.CreateParameter("@CreationDateTime", DateTime.UtcNow),
                DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                DataSource.CreateParameter("@UserName", SecurityManager.CurrentWindowsUserName),
                DataSource.CreateParameter("@AttachmentData", encryptedData),
                DataSource.CreateParameter("@FileSize", encryptedData.Length),
                DataSource.CreateParameter("@Flags", AttachmentFlags.Stored),
                DataSource.CreateParameter("@GroupName", attachmentItem.GroupName),
                DataSource.CreateParameter("@IsPrivate", attachmentItem.IsPrivate),
                DataSource.CreateParameter("@HistoryID", DatabaseConnectionDataSource.ToDBGuid(attachmentItem.HistoryID)),
                DataSource.CreateParameter("@PrivateSubType", attachmentItem.PrivateSubType),
            });

            // The three Modified values go last to line up with the columns appended at the end of
            // the INSERT.
            if (IsAttachmentHistorySupported)
            {
                dbParameters.AddRange(new[]
                {
                    DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", DataSource.Context.User.CurrentLoggedUserName.ToDBString())
                });
            }

            DataSource.ExecuteNonQuery(sql, dbParameters.ToArray());
        }

        /// <summary>
        /// Updates an attachment's metadata row without touching its stored content.
        /// </summary>
        public override void SaveAttachment(AttachmentItem attachmentItem)
        {
            // The base call happens before the null check, so it also receives null items.
            base.SaveAttachment(attachmentItem);

            if (attachmentItem == null)
                return;

            // The item is stamped before serialization so the Data column matches the separate
            // Modified columns.
            attachmentItem.ModifiedDate =  DateTime.UtcNow;
            attachmentItem.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
            attachmentItem.ModifiedLoggedUsername = DataSource.Context.User.CurrentLoggedUserName;

            // Both statements end with WHERE ID=?, so the ID parameter has to be added last.
            var sql = IsAttachmentHistorySupported
                ? @"UPDATE {0}Attachment SET ConnectionID=?, Data=?, Description=?, GroupName=?, IsPrivate=?, HistoryID=?, PrivateSubType=?, ModifiedDate=?, ModifiedUsername=?, ModifiedLoggedUserName=? WHERE ID=?"
                : @"UPDATE {0}Attachment SET ConnectionID=?, Data=?, Description=?, GroupName=?, IsPrivate=?, HistoryID=?, PrivateSubType=?, UserName=?, CreationDateTime=? WHERE ID=?";

            var dbParameters = new List<IDbDataParameter>();
            // The first seven values are common to both statements and appear in the same order in
            // each.
            dbParameters.AddRange(new[]
            {
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(attachmentItem.ConnectionID)),
                DataSource.CreateParameter("@Data", attachmentItem.SaveObjectToString()),
                DataSource.CreateParameter("@Description", attachmentItem.Description.ToDBString()),
                DataSource.CreateParameter("@GroupName", attachmentItem.GroupName),
                DataSource.CreateParameter("@IsPrivate", attachmentItem.IsPrivate),
                DataSource.CreateParameter("@HistoryID", DataSource.GetGuidDBValue(attachmentItem.HistoryID)),
                DataSource.CreateParameter("@PrivateSubType", attachmentItem.PrivateSubType),
            });
            if (IsAttachmentHistorySupported)
            {
                dbParameters.AddRange(new[]
                {
                    DataSource.CreateParameter("@ModifiedDate", attachmentItem.ModifiedDate),
                    DataSource.CreateParameter("@ModifiedUsername", attachmentItem.ModifiedUsername.ToDBString()),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", attachmentItem.ModifiedLoggedUsername.ToDBString())
                });
            }
            else
            {
                // Without history support the current Windows user and UTC time overwrite UserName
                // and CreationDateTime.
                dbParameters.AddRange(new[]
                {
                    DataSource.CreateParameter("@UserName", SecurityManager.CurrentWindowsUserName),
                    DataSource.CreateParameter("@CreationDateTime", DateTime.UtcNow)
                });
            }
            // Added last to match the trailing WHERE ID=? placeholder.
            dbParameters.Add(DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)));

            DataSource.ExecuteNonQuery(string.Format(sql, DataSource.SQLTablePrefix), dbParameters.ToArray());
        }

        /// <summary>
        /// Replaces an attachment's content and metadata. When nullableBytes is null the file at
        /// attachmentPath is read and encrypted; supplied bytes are stored as given.
        /// </summary>
        public override void UpdateAttachment(AttachmentItem attachmentItem, string filename, byte[] nullableBytes, string attachmentPath)
        {
            attachmentItem.ModifiedDate = DateTime.UtcNow;
            attachmentItem.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
            attachmentItem.ModifiedLoggedUsername = DataSource.Context.User.CurrentLoggedUserName;
            var sql = @"UPDATE {0}Attachment SET Data=?, FileSize=?, Flags=?, AttachmentData=?, GroupName=?, HistoryID=?, PrivateSubType=?{1} WHERE ID=?";
            // {1} expands to three Modified placeholders with history support, or only UserName
            // without it; the matching parameters are appended in the same order below.
            sql = string.Format(sql, DataSource.SQLTablePrefix, IsAttachmentHistorySupported ? ", ModifiedDate=?, ModifiedUsername=?, ModifiedLoggedUserName=?" : ", UserName=?"); 

            if (nullableBytes == null)
                nullableBytes = EncryptAttachment(attachmentItem, FileUtils.ReadAllBytes(attachmentPath));

            // Size and Filename are set before SaveObjectToString so the serialized Data reflects
            // the new content; here Size takes the length of the stored bytes.
            attachmentItem.Size = nullableBytes.Length;
            attachmentItem.Filename = filename;

            var dbParameters = new List<IDbDataParameter>
            {
                DataSource.CreateParameter("@Data", attachmentItem.SaveObjectToString()),
                DataSource.CreateParameter("@FileSize", nullableBytes.Length), 
                DataSource.CreateParameter("@Flags", AttachmentFlags.Stored),
                DataSource.CreateParameter("@AttachmentData", nullableBytes),
                DataSource.CreateParameter("@GroupName", attachmentItem.GroupName),
                DataSource.CreateParameter("@HistoryID", DataSource.GetGuidDBValue(attachmentItem.HistoryID)),
                DataSource.CreateParameter("@PrivateSubType", attachmentItem.PrivateSubType),
            };
            if (IsAttachmentHistorySupported)
            {
                dbParameters.AddRange(new[]{
                    DataSource.CreateParameter("@ModifiedDate", attachmentItem.ModifiedDate),
                    DataSource.CreateParameter("@ModifiedUsername", attachmentItem.ModifiedUsername.ToDBString()),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", attachmentItem.ModifiedLoggedUsername.ToDBString()),
                });
            }
            else
            {
                dbParameters.Add(DataSource.CreateParameter("@UserName", SecurityManager.CurrentWindowsUserName));
            }

            // The ID goes last to match WHERE ID=?.
            dbParameters.Add(DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)));

            DataSource.ExecuteNonQuery(sql, dbParameters.ToArray());
        }

        #endregion


        #region Protected

        /// <summary>
        /// Existence check by counting rows with the given ID; a count above zero means the row
        /// exists.
        /// </summary>
        protected virtual bool AttachmentExists(Guid attachmentID)
        {
            const string sql = @"SELECT COUNT(*) FROM {0}Attachment WHERE ID=?";

            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentID))
            };

            return DataSource.ExecuteScalar(string.Format(sql, DataSource.SQLTablePrefix), dbParameters) > 0;
        }

        /// <summary>
        /// Returns the decrypted content of the most recent history entry of type 'D' for this
        /// attachment, or null when there is none.
        /// </summary>
        protected override byte[] GetDeletedDocumentImpl(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return null;

            // TOP ({1}) and LIMIT ({2}) fragments again make the query portable across dialects
            // that need one or the other, keeping only the newest entry by ModifiedDate.
            const string sql = @"SELECT {1} AttachmentData FROM {0}AttachmentHistory WHERE AttachmentID = ? AND HistoryType = 'D' ORDER BY ModifiedDate DESC {2}";

            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID))
            };
            var result = DataSource.ExecuteScalar<byte[]>(string.Format(sql, DataSource.SQLTablePrefix, DataSource.SQLTop(1), DataSource.SQLLimit(1)), dbParameters);

            if (result == null)
                return null;

            // Decryption uses the live item passed in, not metadata stored in the history row.
            var data = DecryptAttachment(attachmentItem, result);
            return data;
        }

        /// <summary>
        /// Reads and decrypts the current content of an attachment; null when the item is null or
        /// has no stored content.
        /// </summary>
        protected override byte[] GetDocumentImpl(AttachmentItem attachmentItem, bool offlineCacheSync = false)
        {
            if (attachmentItem == null)
                return null;

            const string sql = @"SELECT {1} AttachmentData FROM {0}Attachment WHERE ID = ?{2}";
            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID))
            };
            var result = DataSource.ExecuteScalar<byte[]>(string.Format(sql, DataSource.SQLTablePrefix, DataSource.SQLTop(1), DataSource.SQLLimit(1)), dbParameters);

            if (result == null)
                return null;

            var data = DecryptAttachment(attachmentItem, result);
            return data;
        }

        /// <summary>
        /// Loads the content of one history entry. The bytes and the Data metadata are read in two
        /// queries because DecryptAttachment needs the item deserialized from that same history
        /// row.
        /// </summary>
        protected override byte[] GetDocumentImpl(int? attachmentHistoryID)
        {
            if (attachmentHistoryID == null)
                return null;

            const string sqlbytes = @"SELECT AttachmentData FROM {0}AttachmentHistory WHERE ID = ?";
            var dbParameters = new[]
            {
                DataSource.CreateParameter("@ID", (int)attachmentHistoryID)
            };
            var result = DataSource.ExecuteScalar<byte[]>(string.Format(sqlbytes, DataSource.SQLTablePrefix), dbParameters);
            const string sqldata = @"SELECT Data FROM {0}AttachmentHistory WHERE ID = ?";
            dbParameters = new[]
            {
                DataSource.CreateParameter("@ID", (int)attachmentHistoryID)
            };
            // Assumes the history ID exists, since the first element is used without a count
            // check.
            var attachments = DoGetAttachments(string.Format(sqldata, DataSource.SQLTablePrefix), dbParameters);
            var data = DecryptAttachment(attachments[0], result);

            return data;
        }

        /// <summary>
        /// Loads only the first row; a null table or no rows gives null.
        /// </summary>
        private AttachmentItem DoGetAttachment(string sql, IDbDataParameter[] parameters)
        {
            var dt = DataSource.GetData(sql, parameters);

            if (dt?.Rows == null || dt.Rows.Count == 0)
                return null;

            var attachmentItem = LoadAttachmentItem(dt.Rows[0]);

            return attachmentItem;
        }

        /// <summary>
        /// Builds one item per returned row, in result order; no rows gives an empty list.
        /// </summary>
        private SortableBindingList<AttachmentItem> DoGetAttachments(string sql, IDbDataParameter[] parameters)
        {
            var dt = DataSource.GetData(sql, parameters);
            var bindingList = new SortableBindingList<AttachmentItem>();

            foreach (DataRow row in dt.Rows)
            {
                var attachmentItem = LoadAttachmentItem(row);
                bindingList.Add(attachmentItem);
            }

            return bindingList;
        }

        /// <summary>
        /// Every query using this must select a Data column. AttachmentData is optional: it is
        /// decrypted only when the column was selected and the value is not null or empty.
        /// </summary>
        private AttachmentItem LoadAttachmentItem(DataRow dataRow)
        {
            // Deserializes the item first because DecryptAttachment needs it to decrypt the same
            // row's bytes.
            var attachmentItem = dataRow["Data"].ToString().LoadObjectFromString<AttachmentItem>(false);
            if (dataRow.Table.Columns["AttachmentData"] != null && !Utils.DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["AttachmentData"]))
                attachmentItem.AttachmentData = DecryptAttachment(attachmentItem, (byte[])dataRow["AttachmentData"]);
            return attachmentItem;
        }

        #endregion
    }

}
