/*
 * Restores attachments for the connection ids it is given. It reads AttachmentHistory rows with
 * IsDeletedByConnection set and HistoryType 'D' into RessurectAttachment objects. It then inserts
 * each one back into Attachment with IsDeletedByConnection cleared and new modification stamps.
 * Reading and inserting share one connection and one transaction, so either every row is restored
 * or the whole batch is rolled back. All three capability flags report true for this MySQL store.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using MySqlConnector;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class MySQLAttachmentSubDataSource : DatabaseAttachmentSubDataSource
    {

        public override bool IsAttachmentHistorySupported
        {
            get { return true; }
        }

        public override bool IsPrivateAttachmentSupported
        {
            get { return true; }
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Returns at once for a null or empty id array. The history flag is true as this class
        /// defines it, so that is the only early exit here.
        /// </summary>
        public override void DoAfterSessionResurrected(Guid[] connectionIDs)
        {
            if (!IsAttachmentHistorySupported) return;
            if (ArrayUtils.IsNullOrEmpty(connectionIDs)) return;
            // The cast to MySqlConnection makes BeginTransaction return a MySqlTransaction, which
            // both commands below are bound to.
            using (var connection = (MySqlConnection)this.DataSource.CreateDbConnection(connectTimeout: null))
            {
                this.DataSource.OpenConnection(connection);
                MySqlTransaction transaction = connection.BeginTransaction();
                try
                {
                    // The column order in this SELECT fixes the ordinals 0 to 14 read below, so
                    // adding or moving a column means updating every reader call.
                    MySqlCommand ressurectCommand = (MySqlCommand)this.DataSource.CreateDbCommand("SELECT AttachmentID, Description, Username, CreationDate, Data, AttachmentData, FileSize, Flags, IsPrivate, SecurityGroup, HistoryID, GroupName, PrivateSubType, TodoID, EncryptionKey\r\nFROM AttachmentHistory\r\nWHERE @ConnectionID = ConnectionID AND IsDeletedByConnection = 1 AND HistoryType = 'D';", connection);
                    ressurectCommand.Transaction = transaction;

                    // One parameter and one prepared statement serve every connection id; only the
                    // parameter value changes in the loop.
                    IDbDataParameter connectionParameter = this.DataSource.CreateParameter("@ConnectionID", DbType.Guid);
                    ressurectCommand.Parameters.Add(connectionParameter);

                    this.DataSource.PrepareDbCommand(ressurectCommand);
                    ressurectCommand.Prepare();

                    // All rows are gathered before any insert runs, so no reader is open on the
                    // connection while the INSERT executes. MySqlConnector allows only one active
                    // reader per connection. For example, ids A and B with two and one matching
                    // rows queue three attachments and produce three inserts.
                    var attachmentsToRessurect = new List<RessurectAttachment>();
                    foreach (var connectionID in connectionIDs)
                    {
                        connectionParameter.Value = connectionID;
                        using (IDataReader reader = ressurectCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Nullable columns become DBNull.Value so they can go straight
                                // into insert parameters. AttachmentID, Description and Data are
                                // read without a null check, and AttachmentData is read by column
                                // name as an untyped object.
                                attachmentsToRessurect.Add(new RessurectAttachment()
                                {
                                    ConnectionID = connectionID,
                                    AttachmentID = reader.GetString(0),
                                    Description = reader.GetString(1),
                                    Username = reader.IsDBNull(2) ? DBNull.Value : (object)reader.GetString(2),
                                    CreationDate = reader.IsDBNull(3) ? DBNull.Value : (object)reader.GetDateTime(3),
                                    Data = reader.GetString(4),
                                    AttachmentData = reader.IsDBNull(5) ? DBNull.Value : reader["AttachmentData"],
                                    FileSize = reader.IsDBNull(6) ? DBNull.Value : (object)reader.GetInt32(6),
                                    Flags = reader.IsDBNull(7) ? DBNull.Value : (object)reader.GetInt32(7),
                                    IsPrivate = reader.IsDBNull(8) ? DBNull.Value : (object)reader.GetBoolean(8),
                                    SecurityGroup = reader.IsDBNull(9) ? DBNull.Value : (object)reader.GetString(9),
                                    HistoryID = reader.IsDBNull(10) ? DBNull.Value : (object)reader.GetString(10),
                                    GroupName = reader.IsDBNull(11) ? DBNull.Value : (object)reader.GetString(11),
                                    PrivateSubType = reader.IsDBNull(12) ? DBNull.Value : (object)reader.GetString(12),
                                    TodoID = reader.IsDBNull(13) ? DBNull.Value : (object)reader.GetString(13),
                                    EncryptionKey = reader.IsDBNull(14) ? DBNull.Value : (object)reader.GetString(14)
                                });
                            }
                        }
                    }

                    // Each execution inserts one row built from parameter values.
                    // IsDeletedByConnection is fixed at 0, and the history CreationDate is written
                    // to both CreationDateTime and CreationDate.
                    ressurectCommand = new MySqlCommand("INSERT INTO Attachment (ID, Description, ConnectionID, IsDeletedByConnection, Username, CreationDateTime, CreationDate, ModifiedDate, ModifiedUsername, ModifiedLoggedUsername, Data, AttachmentData, FileSize, Flags, IsPrivate, SecurityGroup, HistoryID, GroupName, PrivateSubType, TodoID, EncryptionKey)\r\nSELECT @AttachmentID, @Description, @ConnectionID, 0, @Username, @CreationDate, @CreationDate, @ModifiedDate, @ModifiedUsername, @ModifiedLoggedUserName, @Data, @AttachmentData, @FileSize, @Flags, @IsPrivate, @SecurityGroup, @HistoryID, @GroupName, @PrivateSubType, @TodoID, @EncryptionKey;", connection, transaction);

                    // These three values are set once, so every restored row gets the same UTC
                    // modification time and the same current Windows and logged user names.
                    ressurectCommand.Parameters.Add(this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow));
                    ressurectCommand.Parameters.Add(this.DataSource.CreateParameter("@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)));
                    ressurectCommand.Parameters.Add(this.DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)));

                    // connectionParameter is reassigned to a new parameter for the INSERT. Each
                    // per-row parameter is created once and kept in a local, so the loop below
                    // only swaps values.
                    connectionParameter = this.DataSource.CreateParameter("@ConnectionID", DbType.Guid);
                    ressurectCommand.Parameters.Add(connectionParameter);
                    var idParameter = this.DataSource.CreateParameter("@AttachmentID", DbType.Guid);
                    ressurectCommand.Parameters.Add(idParameter);
                    var descriptionParameter = this.DataSource.CreateParameter("@Description", DbType.String);
                    ressurectCommand.Parameters.Add(descriptionParameter);
                    var usernameParameter = this.DataSource.CreateParameter("@Username", DbType.String);
                    ressurectCommand.Parameters.Add(usernameParameter);
                    var creationDateParameter = this.DataSource.CreateParameter("@CreationDate", DbType.DateTime);
                    ressurectCommand.Parameters.Add(creationDateParameter);
                    var dataParameter = this.DataSource.CreateParameter("@Data", DbType.String);
                    ressurectCommand.Parameters.Add(dataParameter);
                    var attachmentDataParameter = this.DataSource.CreateParameter("@AttachmentData", DbType.Binary);
                    ressurectCommand.Parameters.Add(attachmentDataParameter);
                    var fileSizeParameter = this.DataSource.CreateParameter("@FileSize", DbType.Int32);
                    ressurectCommand.Parameters.Add(fileSizeParameter);
                    var flagsParameter = this.DataSource.CreateParameter("@Flags", DbType.Int32);
                    ressurectCommand.Parameters.Add(flagsParameter);
                    var isPrivateParameter = this.DataSource.CreateParameter("@IsPrivate", DbType.Int32);
                    ressurectCommand.Parameters.Add(isPrivateParameter);
                    var securityGroupParameter = this.DataSource.CreateParameter("@SecurityGroup", DbType.String);
                    ressurectCommand.Parameters.Add(securityGroupParameter);
                    var historyIDParameter = this.DataSource.CreateParameter("@HistoryID", DbType.String);
                    ressurectCommand.Parameters.Add(historyIDParameter);
                    var groupNameParameter = this.DataSource.CreateParameter("@GroupName", DbType.String);
                    ressurectCommand.Parameters.Add(groupNameParameter);
                    var privateSubTypeParameter = this.DataSource.CreateParameter("@PrivateSubType", DbType.String);
                    ressurectCommand.Parameters.Add(privateSubTypeParameter);
                    var todoIDParameter = this.DataSource.CreateParameter("@TodoID", DbType.String);
                    ressurectCommand.Parameters.Add(todoIDParameter);
                    var encryptionKeyParameter = this.DataSource.CreateParameter("@EncryptionKey", DbType.String);
                    ressurectCommand.Parameters.Add(encryptionKeyParameter);

                    // Prepared once after all parameters are in place, then executed once for each
                    // queued attachment.
                    this.DataSource.PrepareDbCommand(ressurectCommand);
                    ressurectCommand.Prepare();

                    foreach (var attachment in attachmentsToRessurect)
                    {
                        connectionParameter.Value = attachment.ConnectionID;
                        idParameter.Value = attachment.AttachmentID;
                        descriptionParameter.Value = attachment.Description;
                        usernameParameter.Value = attachment.Username;
                        creationDateParameter.Value = attachment.CreationDate;
                        dataParameter.Value = attachment.Data;
                        attachmentDataParameter.Value = attachment.AttachmentData;
                        fileSizeParameter.Value = attachment.FileSize;
                        flagsParameter.Value = attachment.Flags;
                        isPrivateParameter.Value = attachment.IsPrivate;
                        securityGroupParameter.Value = attachment.SecurityGroup;
                        historyIDParameter.Value = attachment.HistoryID;
                        groupNameParameter.Value = attachment.GroupName;
                        privateSubTypeParameter.Value = attachment.PrivateSubType;
                        todoIDParameter.Value = attachment.TodoID;
                        encryptionKeyParameter.Value = attachment.EncryptionKey;

                        ressurectCommand.ExecuteNonQuery();
                    }
                    // Commit is reached only after every insert has succeeded.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Any failure while reading or inserting rolls back all inserts made so far
                    // and shows the exception text to the user. Nothing is rethrown, so the caller
                    // is not told of the failure.
                    transaction.Rollback();
                    UIManager.ShowErrorMessage(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Holds one AttachmentHistory row between the read and insert phases. Most properties are
        /// object-typed so they can carry either a value or DBNull.Value.
        /// </summary>
        class RessurectAttachment
        {
            public object AttachmentData { get; set; }
            public string AttachmentID { get; set; }
            public Guid ConnectionID { get; set; }
            public object CreationDate { get; set; }
            public object Data { get; set; }
            public object Description { get; set; }
            public object EncryptionKey { get; set; }
            public object FileSize { get; set; }
            public object Flags { get; set; }
            public object GroupName { get; set; }
            public object HistoryID { get; set; }
            public object IsPrivate { get; set; }
            public object PrivateSubType { get; set; }
            public object SecurityGroup { get; set; }
            public object TodoID { get; set; }
            public object Username { get; set; }
        }

    }
}
