/*
 * Stores, reads and deletes connection attachments in relational tables reached through the parent
 * DatabaseConnectionDataSource. Each operation puts DataSource.SQLTablePrefix into an SQL
 * statement, builds a parameter array and runs it with ExecuteNonQuery, ExecuteScalar or GetData.
 * Reads go through DoGetAttachments or DoGetAttachment into LoadAttachmentItem, which deserializes
 * the item from the Data column and decrypts AttachmentData when that column was selected. Writes
 * serialize the item into Data and store the encrypted payload in AttachmentData.
 * IsAttachmentHistorySupported chooses between plain statements and ones that also set the
 * Modified* columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DatabaseAttachmentSubDataSource : AttachmentSubDataSource
    {
        /// <summary>
        /// Casts Parent with 'as', so it is null when the parent is some other data source type;
        /// every member below dereferences it without a check.
        /// </summary>
        protected DatabaseConnectionDataSource DataSource => Parent as DatabaseConnectionDataSource;

        public override void DeleteAllAttachmentHistory(Guid connectionID, Guid attachmentID)
        {
            // Unlike most statements here, the IDs are passed as raw Guids rather than through
            // GetGuidDBValue.
            string sql = "DELETE FROM {0}AttachmentHistory WHERE ConnectionID = ? AND AttachmentID = ?";
            // Parameters must follow the order of the '?' marks: connection first, then
            // attachment.
            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ConnectionID", connectionID),
                    DataSource.CreateParameter("@AttachmentID", attachmentID) };
            DataSource.ExecuteNonQuery(String.Format(sql, DataSource.SQLTablePrefix), parameters);
        }

        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            // A null item is ignored, so no statement runs.
            if (attachmentItem == null)
            {
                return;
            }

            // Without history support the row is simply removed by ID.
            if (!IsAttachmentHistorySupported)
            {
                IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)) };
                DataSource.ExecuteNonQuery(String.Format("DELETE FROM {0}Attachment WHERE ID=?", DataSource.SQLTablePrefix), parameters);                
                return;
            }

            // Both statements run as one batch and share the single @ID parameter. The row's
            // Modified* columns are stamped with the current time and users just before it is
            // deleted, so the last values written to it name who removed it and when.
            string sql = $"UPDATE {DataSource.SQLTablePrefix}Attachment SET ModifiedDate=@ModifiedDate, ModifiedUsername=@ModifiedUsername, ModifiedLoggedUserName=@ModifiedLoggedUserName WHERE ID=@ID;\r\nDELETE FROM {DataSource.SQLTablePrefix}Attachment WHERE ID=@ID";
            List<IDbDataParameter> param = new List<IDbDataParameter>();
            param.AddRange(new[] {
                DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                DataSource.CreateParameter("@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName)),
                DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)) });
            DataSource.ExecuteNonQuery(sql, param.ToArray());
        }

        /// <summary>
        /// Removes a single history entry by its integer key, not by attachment.
        /// </summary>
        public override void DeleteAttachmentHistory(int historyID)
        {
            string sql = "DELETE FROM {0}AttachmentHistory WHERE ID = ?";
            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ID", historyID) };
            DataSource.ExecuteNonQuery(String.Format(sql, DataSource.SQLTablePrefix), parameters);
        }

        /// <summary>
        /// The transaction arrives as object and is cast with 'as'; anything that is not an
        /// IDbTransaction is passed on as null.
        /// </summary>
        public override void DeleteAttachments(Connection connection, object transaction)
        {
            if (!IsAttachmentHistorySupported)
            {
                IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)) };
                DataSource.ExecuteNonQuery(String.Format("DELETE FROM {0}Attachment WHERE ConnectionID=?", DataSource.SQLTablePrefix), transaction as IDbTransaction, parameters);
                return;
            }

            // Does the same stamp-then-delete as DeleteAttachment, for every attachment of the
            // connection at once. It also sets IsDeletedByConnection=1 so the stamped rows show
            // they went with their connection, not one by one.
            string sql = $"UPDATE {DataSource.SQLTablePrefix}Attachment SET ModifiedDate=@ModifiedDate, ModifiedUsername=@ModifiedUsername, ModifiedLoggedUserName=@ModifiedLoggedUserName, IsDeletedByConnection=1 WHERE ConnectionID=@ConnectionID;\r\nDELETE FROM {DataSource.SQLTablePrefix}Attachment WHERE ConnectionID=@ConnectionID;";
            var param = new List<IDbDataParameter>()
            {
                DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow), 
                DataSource.CreateParameter("@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)), 
                DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName)),
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID))
            };

            DataSource.ExecuteNonQuery(sql, transaction as IDbTransaction, param.ToArray());
        }

        public override SortableBindingList<AttachmentItem> GetAllDocumentationAttachmentsInVaultRespectingSizeConstraint(string repositoryID, int sizeInMB)
        {
            // An empty repository ID or a source without offline documentation support yields an
            // empty list, not null.
            if (string.IsNullOrEmpty(repositoryID) || !DataSource.SupportOfflineDocumentation)
            {
                return new SortableBindingList<AttachmentItem>();
            }
            
            // MaxSize is converted from megabytes to bytes, e.g. sizeInMB 5 gives 5 * 1024 * 1024
            // = 5,242,880.
            IDbDataParameter[] parameters = {
                DataSource.CreateParameter($"@RepositoryID", DataSource.GetGuidDBValue(repositoryID, ConnectionDefinitionManager.DefaultRepositoryID)),
                DataSource.CreateParameter($"@PrivateSubType", PrivateAttachmentType.DocumentationData.ToString()),
                DataSource.CreateParameter($"@MaxSize", sizeInMB * 1024 * 1024),
            };

            // Rows whose FileSize exceeds MaxSize still come back, but with AttachmentData as
            // NULL. LoadAttachmentItem then leaves their AttachmentData unset, so callers get the
            // metadata for every documentation attachment and the payload only for those within
            // the limit.
            var sql = 
                $"SELECT CASE WHEN a.FileSize <= @MaxSize THEN a.AttachmentData ELSE NULL END AS AttachmentData, a.Data\r\n" +
                $"FROM {DataSource.SQLTablePrefix}Attachment a INNER JOIN {DataSource.SQLTablePrefix}Connections c ON c.ID = a.ConnectionID\r\n" +
                $"WHERE c.RepositoryID = @RepositoryID AND a.PrivateSubType = @PrivateSubType;";
            
            // The SQL is already interpolated, so this Format call has no placeholders left to
            // fill.
            return DoGetAttachments(String.Format(sql, DataSource.SQLTablePrefix), parameters);
        }
        
        public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            // Returns null, not an empty list, for a null connection; callers must check.
            if (connection == null)
            {
                return null;
            }

            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)) };
            // Only Data is selected and only non-private rows, so the returned items carry
            // metadata without payload bytes.
            return DoGetAttachments(String.Format("SELECT Data FROM {0}Attachment WHERE ConnectionID = ? AND IsPrivate = 0", DataSource.SQLTablePrefix), parameters);
        }

        public override AttachmentItem GetAttachmentWithDataByID(string attachmentID)
        {
            // Returns null when attachments or offline documentation are unsupported, or when no
            // ID is given.
            if (!IsSupported || !DataSource.SupportOfflineDocumentation)
            {
                return null;
            }

            if (String.IsNullOrEmpty(attachmentID))
            {
                return null;
            }

            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentID)) };
            // Selecting AttachmentData along with Data makes LoadAttachmentItem decrypt the
            // payload into the returned item.
            return DoGetAttachment(String.Format("SELECT {1} Data, AttachmentData FROM {0}Attachment WHERE ID = ?", DataSource.SQLTablePrefix, DataSource.SQLTop(1)), parameters);
        }

        /// <summary>
        /// Reads only the serialized Data of the newest private attachment of the given subtype
        /// through ExecuteScalar, so no payload is loaded. The enum is converted to its stored text
        /// by AttachmentManager.ToPrivateAttachmentTypeString.
        /// </summary>
        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
        {
            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connectionID)),
                DataSource.CreateParameter("@PrivateSubType", AttachmentManager.ToPrivateAttachmentTypeString(privateSubType)) };
            // The {1} slot before the column list takes SQLTop(1) and the {2} slot after the ORDER
            // BY takes SQLLimit(1). With CreationDate DESC this selects the most recent matching
            // row.
            string item = DataSource.ExecuteScalar<string>(String.Format("SELECT {1} Data FROM {0}Attachment WHERE ConnectionID=? AND IsPrivate=1 AND PrivateSubType =? ORDER BY CreationDate DESC{2}",
                DataSource.SQLTablePrefix, DataSource.SQLTop(1), DataSource.SQLLimit(1)), parameters);
            // A missing row and an empty Data value both give null rather than a deserialized
            // object.
            if (String.IsNullOrEmpty(item))
            {
                return null;
            }

            return SerializationManager.LoadObjectFromString<AttachmentItem>(item);
        }

        public override AttachmentItem GetLastPrivateAttachment(Connection connection, string privateSubType)
        {
            if (connection == null)
            {
                return null;
            }

            // Here the subtype is bound as the caller's raw string, with no enum conversion as in
            // GetPrivateAttachments.
            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)),
                DataSource.CreateParameter("@PrivateSubType", privateSubType) };

            SortableBindingList<AttachmentItem> items = DoGetAttachments(String.Format("SELECT {1} Data FROM {0}Attachment WHERE ConnectionID = ? AND IsPrivate = 1 AND PrivateSubType = ? ORDER BY CreationDate DESC{2}",
                DataSource.SQLTablePrefix, DataSource.SQLTop(1), DataSource.SQLLimit(1)), parameters);

            // No matching row gives null; otherwise the single newest row is returned.
            if (items.Count == 0)
            {
                return null;
            }

            return items[0];
        }

        public override SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            if (connection == null)
            {
                return null;
            }

            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)),
                DataSource.CreateParameter("@PrivateSubType", AttachmentManager.ToPrivateAttachmentTypeString(privateSubType)) };
            // Returns every private attachment of the subtype for the connection, metadata only,
            // in whatever order the database yields.
            return DoGetAttachments(String.Format("SELECT Data FROM {0}Attachment WHERE ConnectionID = ? AND IsPrivate = 1 AND PrivateSubType = ?", DataSource.SQLTablePrefix), parameters);
        }

        public override void SaveAttachment(AttachmentItem attachmentItem, byte[] data)
        {
            // A null item or null payload is ignored without any write.
            if (attachmentItem == null || data == null)
            {
                return;
            }

            // When a row with this ID already exists, only its metadata is updated through the
            // overload below and the given bytes are not stored.
            base.SaveAttachment(attachmentItem, data);
            if (AttachmentExists(attachmentItem.ID))
            {
                SaveAttachment(attachmentItem);
                return;
            }

            // Creator and creation date are set on the item before it is serialized into Data
            // below, so the stored metadata includes them.
            attachmentItem.CreatedBy = SecurityManager.CurrentWindowsUserName;
            attachmentItem.CreationDate = DateTime.UtcNow;

            // Always update the size since we compress attachment
            attachmentItem.Size = data.Length;
            // Size keeps the unencrypted length, while FileSize below takes the length of the
            // encrypted bytes actually stored.
            byte[] attachmentData = EncryptAttachment(attachmentItem, data);

            // The {1} and {2} slots add three columns and three '?' marks when history is
            // supported, or nothing otherwise. The total is 14 or 17 values.
            string insertQuery = "INSERT INTO {0}Attachment (ID, ConnectionID, Data, Description, CreationDateTime, CreationDate, UserName, AttachmentData, FileSize, Flags, GroupName, IsPrivate, HistoryID, PrivateSubType{1})" +
                                 " VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?{2})";

            if (IsAttachmentHistorySupported)
            {
                insertQuery = String.Format(insertQuery, DataSource.SQLTablePrefix, ", ModifiedDate, ModifiedUsername, ModifiedLoggedUserName", ",?,?,?");
            }
            else
            {
                insertQuery = String.Format(insertQuery, DataSource.SQLTablePrefix, String.Empty, String.Empty);
            }
            
            // Parameter order must match the column list above, because the placeholders are
            // positional.
            List<IDbDataParameter> param = new List<IDbDataParameter>();
            param.AddRange(new [] {
                DataSource.CreateParameter("@ID", attachmentItem.ID),
                DataSource.CreateParameter("@ConnectionID", attachmentItem.ConnectionID),
                DataSource.CreateParameter("@Data", SerializationManager.SaveObjectToString(attachmentItem)),
                DataSource.CreateParameter("@Description", SubDataSource.ToDBString(attachmentItem.Description)),
                DataSource.CreateParameter("@CreationDateTime", DateTime.UtcNow),
                DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                DataSource.CreateParameter("@UserName", SecurityManager.CurrentWindowsUserName),
                DataSource.CreateParameter("@AttachmentData", attachmentData),
                DataSource.CreateParameter("@FileSize", attachmentData.Length),
                DataSource.CreateParameter("@Flags", AttachmentFlags.CompressedData),
                DataSource.CreateParameter("@GroupName", attachmentItem.GroupName),
                DataSource.CreateParameter("@IsPrivate", attachmentItem.IsPrivate),
                DataSource.CreateParameter("@HistoryID", DatabaseConnectionDataSource.ToDBGuid(attachmentItem.HistoryID)),
                DataSource.CreateParameter("@PrivateSubType", attachmentItem.PrivateSubType) });

            // These three parameters fill the trailing ',?,?,?' added only in the history branch
            // above.
            if (IsAttachmentHistorySupported)
            {
                param.AddRange(new []
                {
                    DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    DataSource.CreateParameter("@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName)),
                });
            }

            DataSource.ExecuteNonQuery(insertQuery, param.ToArray());
        }

        public override void SaveAttachment(AttachmentItem attachmentItem)
        {
            // The base call runs before the null check here, so it also receives a null item.
            base.SaveAttachment(attachmentItem);
            if (attachmentItem == null)
            {
                return;
            }

            // The Modified* fields are set on the item before serialization, so they appear both
            // in Data and, when history is supported, in their own columns.
            attachmentItem.ModifiedDate = DateTime.UtcNow;
            attachmentItem.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
            attachmentItem.ModifiedLoggedUsername = DataSource.Context.User.CurrentLoggedUserName;

            // Both statements share the first seven columns and end with ID. The history variant
            // then sets ModifiedDate, ModifiedUsername and ModifiedLoggedUserName; the other sets
            // UserName and CreationDateTime. The branches below append parameters in those same
            // orders.
            string updateQuery = IsAttachmentHistorySupported ? "UPDATE {0}Attachment SET ConnectionID=?, Data=?, Description=?, GroupName=?, IsPrivate=?, HistoryID=?, PrivateSubType=?, ModifiedDate=?, ModifiedUsername=?, ModifiedLoggedUserName=? WHERE ID=?" :
                "UPDATE {0}Attachment SET ConnectionID=?, Data=?, Description=?, GroupName=?, IsPrivate=?, HistoryID=?, PrivateSubType=?, UserName=?, CreationDateTime=? WHERE ID=?";

            List<IDbDataParameter> param = new List<IDbDataParameter>();
            param.AddRange(new []
            {
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(attachmentItem.ConnectionID)),
                DataSource.CreateParameter("@Data", SerializationManager.SaveObjectToString(attachmentItem)),
                DataSource.CreateParameter("@Description", SubDataSource.ToDBString(attachmentItem.Description)),
                DataSource.CreateParameter("@GroupName", attachmentItem.GroupName),
                DataSource.CreateParameter("@IsPrivate", attachmentItem.IsPrivate),
                DataSource.CreateParameter("@HistoryID", DataSource.GetGuidDBValue(attachmentItem.HistoryID)),
                DataSource.CreateParameter("@PrivateSubType", attachmentItem.PrivateSubType)
            });

            if (IsAttachmentHistorySupported)
            {
                param.AddRange(new []
                {
                    DataSource.CreateParameter("@ModifiedDate", attachmentItem.ModifiedDate),
                    DataSource.CreateParameter("@ModifiedUsername", SubDataSource.ToDBString(attachmentItem.ModifiedUsername)),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(attachmentItem.ModifiedLoggedUsername))
                });
            }
            else
            {                
                param.AddRange(new []
                {
                    DataSource.CreateParameter("@UserName", SecurityManager.CurrentWindowsUserName),                
                    DataSource.CreateParameter("@CreationDateTime", DateTime.UtcNow),
                });
            }

            // ID comes last because the WHERE clause holds the final '?'.
            param.Add(DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)));            
            DataSource.ExecuteNonQuery(String.Format(updateQuery, DataSource.SQLTablePrefix), param.ToArray());
        }

        /// <summary>
        /// Replaces the payload and metadata of an existing row. It assumes attachmentItem is not
        /// null.
        /// </summary>
        public override void UpdateAttachment(AttachmentItem attachmentItem, string filename, byte[] nullableBytes, string attachmentPath)
        {
            // The modification stamp is applied before serialization so Data carries it.
            attachmentItem.ModifiedDate = DateTime.UtcNow;
            attachmentItem.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
            attachmentItem.ModifiedLoggedUsername = DataSource.Context.User.CurrentLoggedUserName;

            string updateQuery = "UPDATE {0}Attachment SET Data=?, FileSize=?, Flags=?, AttachmentData=?, GroupName=?, HistoryID=?, PrivateSubType=?{1} WHERE ID=?";
            // The {1} slot adds three Modified* columns with history support, or only UserName
            // without it. The parameter branches below must match whichever form is chosen.
            updateQuery = String.Format(updateQuery, DataSource.SQLTablePrefix, IsAttachmentHistorySupported ? ", ModifiedDate=?, ModifiedUsername=?, ModifiedLoggedUserName=?" : ", UserName=?");

            // When no bytes are given, the file at attachmentPath is read and encrypted. Given
            // bytes are stored as they are.
            if (nullableBytes == null)
            {
                nullableBytes = EncryptAttachment(attachmentItem, FileUtils.ReadAllBytes(attachmentPath));
            }

            // Always update the size since we compress attachment
            attachmentItem.Size = nullableBytes.Length;
            attachmentItem.Filename = filename;

            List<IDbDataParameter> param = new List<IDbDataParameter>()
            {
                DataSource.CreateParameter("@Data", SerializationManager.SaveObjectToString(attachmentItem)),
                DataSource.CreateParameter("@FileSize", nullableBytes.Length),
                DataSource.CreateParameter("@Flags", AttachmentFlags.CompressedData),
                DataSource.CreateParameter("@AttachmentData", nullableBytes),
                DataSource.CreateParameter("@GroupName", attachmentItem.GroupName),
                DataSource.CreateParameter("@HistoryID", DataSource.GetGuidDBValue(attachmentItem.HistoryID)),
                DataSource.CreateParameter("@PrivateSubType", attachmentItem.PrivateSubType)
            };
            // Adds parameters in the same order as the {1} columns chosen above; ID follows last
            // to fill the WHERE clause.
            if (IsAttachmentHistorySupported)
            {
                param.AddRange(new []
                {
                    DataSource.CreateParameter("@ModifiedDate", attachmentItem.ModifiedDate),
                    DataSource.CreateParameter("@ModifiedUsername", SubDataSource.ToDBString(attachmentItem.ModifiedUsername)),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(attachmentItem.ModifiedLoggedUsername))
                });
            }
            else
            {
                param.Add(DataSource.CreateParameter("@UserName", SecurityManager.CurrentWindowsUserName));
            }
            param.Add(DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)));
            DataSource.ExecuteNonQuery(updateQuery, param.ToArray());
        }

        /// <summary>
        /// Counts rows with the ID; any count above zero means the row exists. Used by
        /// SaveAttachment to choose between insert and update.
        /// </summary>
        protected virtual bool AttachmentExists(Guid attachmentID)
        {
            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentID)) };
            return DataSource.ExecuteScalar(String.Format("SELECT COUNT(*) FROM {0}Attachment WHERE ID=?", DataSource.SQLTablePrefix), parameters) > 0;
        }

        /// <summary>
        /// Reads the payload kept in AttachmentHistory for an entry of HistoryType 'D', taking the
        /// one with the latest ModifiedDate when there are several. Returns null when there is no
        /// such entry or it holds no data.
        /// </summary>
        protected override byte[] GetDeletedDocumentImpl(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
            {
                return null;
            }

            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)) };
            var data = DataSource.ExecuteScalar<byte[]>(String.Format("SELECT {1} AttachmentData FROM {0}AttachmentHistory WHERE AttachmentID = ? AND HistoryType = 'D' ORDER BY ModifiedDate DESC {2}",
                DataSource.SQLTablePrefix, DataSource.SQLTop(1), DataSource.SQLLimit(1)), parameters);
            if (data == null)
            {
                return null;
            }

            // Decryption uses the caller's item, since only the raw payload column is read here.
            return DecryptAttachment(attachmentItem, data);
        }

        protected override byte[] GetDocumentImpl(AttachmentItem attachmentItem, bool offlineCacheSync = false)
        {
            if (attachmentItem == null)
            {
                return null;
            }

            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(attachmentItem.ID)) };
            // Reads only the encrypted payload column; the caller's item supplies what
            // DecryptAttachment needs.
            var data = DataSource.ExecuteScalar<byte[]>(String.Format("SELECT {1} AttachmentData FROM {0}Attachment WHERE ID = ?{2}", DataSource.SQLTablePrefix, DataSource.SQLTop(1), DataSource.SQLLimit(1)), parameters);
            if (data == null)
            {
                return null;
            }

            return DecryptAttachment(attachmentItem, data);
        }

        /// <summary>
        /// Loads a history entry's payload by its integer key. A null key returns null.
        /// </summary>
        protected override byte[] GetDocumentImpl(int? attachmentHistoryID)
        {
            if (!attachmentHistoryID.HasValue)
            {
                return null;
            }

            // Payload and metadata are fetched by two separate queries against the same history
            // row. The metadata item from the second query is what DecryptAttachment is given
            // along with the payload.
            string sql = "SELECT AttachmentData FROM {0}AttachmentHistory WHERE ID = ?";
            IDbDataParameter[] parameters = new[] { DataSource.CreateParameter("@ID", attachmentHistoryID) };
            var data = DataSource.ExecuteScalar<byte[]>(String.Format(sql, DataSource.SQLTablePrefix), parameters);

            sql = "SELECT Data FROM {0}AttachmentHistory WHERE ID = ?";
            parameters = new[] { DataSource.CreateParameter("@ID", attachmentHistoryID) };
            SortableBindingList<AttachmentItem> items = DoGetAttachments(String.Format(sql, DataSource.SQLTablePrefix), parameters);

            return DecryptAttachment(items[0], data);
        }

        /// <summary>
        /// Returns only the first row's item; a null table or empty result gives null.
        /// </summary>
        private AttachmentItem DoGetAttachment(string sql, IDbDataParameter[] parameters)
        {
            DataTable dt = DataSource.GetData(sql, parameters);
            if (dt?.Rows == null || dt.Rows.Count == 0)
            {
                return null;
            }

            return LoadAttachmentItem(dt.Rows[0]);
        }

        /// <summary>
        /// Every row becomes one item in result order; no rows gives an empty list. GetData is
        /// expected to return a table, since Rows is read without a null check.
        /// </summary>
        private SortableBindingList<AttachmentItem> DoGetAttachments(string sql, IDbDataParameter[] parameters)
        {
            DataTable dt = DataSource.GetData(sql, parameters);
            SortableBindingList<AttachmentItem> items = new SortableBindingList<AttachmentItem>();
            foreach (DataRow dataRow in dt.Rows)
            {
                items.Add(LoadAttachmentItem(dataRow));
            }

            return items;
        }

        private AttachmentItem LoadAttachmentItem(DataRow dataRow)
        {
            // Every query routed here selects Data, which holds the serialized AttachmentItem.
            var item = SerializationManager.LoadObjectFromString<AttachmentItem>(dataRow["Data"].ToString());
            // The column check is needed because several queries select only Data. The null/empty
            // check skips rows where the payload is absent or was replaced by NULL, such as
            // oversized rows from the size-limited query.
            if (dataRow.Table.Columns["AttachmentData"] != null && !DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["AttachmentData"]))
            {
                item.AttachmentData = DecryptAttachment(item, (byte[])dataRow["AttachmentData"]);
            }

            return item;
        }
    }
}
