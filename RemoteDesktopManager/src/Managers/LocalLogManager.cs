/*
 * Stores application log entries in a SQLite database file and reads them back for display and
 * support reports. Each database read, insert and delete first calls EnsureInitialized, which
 * creates the file and the LogMessage table when the file is missing. SelectLog turns a
 * LocalLogFilter into a WHERE clause and keeps the result in dataTableQuery. LogsCount and
 * CreateReportText then read that table, so they reflect the last query made. Deletes reuse the
 * same filter-to-SQL pieces.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources.Filters;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class LocalLogManager
	{
		private const string LOCALLOG_TABLE_NAME = "LogMessage";
		/// <summary>
		/// Result of the most recent SelectLog. It is null until the first call, and then LogsCount
		/// gives 0 and CreateReportText gives an empty list.
		/// </summary>
		private static DataTable dataTableQuery;
		/// <summary>
		/// Built from the log file name on each access rather than stored.
		/// </summary>
		private static string ConnectionString
		{
			get
			{
				return SQLiteHelper.GetConnectionString(FileService.DbLogFileName, null);
			}
		}
		public static int LogsCount
		{
			get
			{
				if (dataTableQuery != null)
				{
					return dataTableQuery.Rows.Count;
				}
				return 0;
			}
		}
		/// <summary>
		/// Appended to the application version in every inserted row, so the Version column ends
		/// with " - 32-bit" or " - 64-bit".
		/// </summary>
		public static string RunningArchitectureBit
		{
			get
			{
				if (!Environment.Is64BitProcess)
				{
					return "32-bit";
				}
				return "64-bit";
			}
		}

		/// <summary>
		/// Formats each cached row as "[date - version] category: message". The format string only
		/// holds the closing bracket, and Insert(0, "[") prepends the opening one to the date text.
		/// Category is stored as an integer and turned back into localized enum text.
		/// </summary>
		public static List<string> CreateReportText()
		{
            List<string> reportTextTable = new List<string>();

			if (dataTableQuery != null && dataTableQuery.Rows.Count > 0)
			{
				foreach (DataRow row in dataTableQuery.Rows)
				{
					var date = (DateTime)row["CreationDate"];
					string formattedEntryType = string.Format("{0} - {1}] {2}: {3}", new object[]
					{
						date.ToString(FormatManager.GetDateTimeFormat(false, true)).Insert(0, "["),
						row["Version"],
						GetEnumTypeText(Convert.ToInt32(row["Category"])),
						row["Message"]
					});
					reportTextTable.Add(formattedEntryType.Trim());
				}
			}
			return reportTextTable;
		}

		/// <summary>
		/// Every application log line, one per line, as a support message's attachment carries them.
		/// </summary>
		public static string CreateReportLogsAttachement()
		{
			// SelectLog replaces the cached table that CreateReportText reads, so it has to run
			// first.
			SelectLog(new LocalLogFilter());
			return string.Join(Environment.NewLine, CreateReportText());
		}

		public static void DeleteAllLogs()
		{
			EnsureInitialized();
			SQLiteHelper.ClearTable(ConnectionString, "LogMessage");
		}
		/// <summary>
		/// Type values are ORed together, then ANDed with at most one date condition chosen by
		/// timeSelect. Before deletes rows older than the start of StartDate's day. After deletes
		/// rows later than that same start, so rows from StartDate itself count as after. Between
		/// also needs EndDate and otherwise adds no date condition.
		/// </summary>
		public static void DeleteLogs(LocalLogFilter filter, Daldevel.RemoteDesktopManager.DateRangeSelectionType timeSelect)
		{
			EnsureInitialized();
            List<string> filterList = new List<string>();
            List<SQLiteParameter> sqLiteParameters = new List<SQLiteParameter>();

			if (filter.Type.Count > 0)
			{
				filterList.Add(GetTypeParameters(filter, sqLiteParameters));
			}

			if (filter.StartDate.HasValue)
			{
				switch (timeSelect)
				{
					case DateRangeSelectionType.Between:
						if (filter.EndDate.HasValue)
						{
							filterList.Add("CreationDate BETWEEN @StartDate AND @EndDate");
							sqLiteParameters.Add(new SQLiteParameter("@StartDate", DateUtils.GetStartOfDay(filter.StartDate.Value)));
							sqLiteParameters.Add(new SQLiteParameter("@EndDate", DateUtils.GetEndOfDay(filter.EndDate.Value)));
						}
						break;
					case DateRangeSelectionType.Before:
						filterList.Add("CreationDate < @StartDate");
						sqLiteParameters.Add(new SQLiteParameter("@StartDate", DateUtils.GetStartOfDay(filter.StartDate.Value)));
						break;
					case DateRangeSelectionType.After:
						filterList.Add("CreationDate > @StartDate");
						sqLiteParameters.Add(new SQLiteParameter("@StartDate", DateUtils.GetStartOfDay(filter.StartDate.Value)));
						break;
				}
			}

			// When no condition was built, for example Between without EndDate and no types, no
			// delete is issued at all.
			string filterListText = StringUtils.Concat(filterList.ToArray(), " AND ");
			if (filterListText != string.Empty)
			{
				SQLiteHelper.Delete(ConnectionString, "LogMessage", filterListText, sqLiteParameters.ToArray());
			}
		}
		/// <summary>
		/// Ids are parsed first, so a non-numeric id throws before any row is deleted. Every 99th
		/// id sends an ID IN (...) delete for the names collected so far, and a final delete covers
		/// the rest. For example, 250 ids give deletes at the 99th and 198th id, plus one for the
		/// last 52.
		/// </summary>
		public static void DeleteSelectedLogs(List<string> listID)
		{
			EnsureInitialized();
            List<int> listIDInteger = listID.ConvertAll(int.Parse);
            List<SQLiteParameter> sqLiteParameters = new List<SQLiteParameter>();
            List<string> parameters = new List<string>();
			int count = 0;
			
			foreach (int id in listIDInteger)
			{
				string parameter = "@ID" + id.ToString();
				parameters.Add(parameter);
				sqLiteParameters.Add(new SQLiteParameter(parameter, id));
				count++;
				if (count == 99)
				{
					string whereClause = string.Format("ID IN ({0})", StringUtils.Concat(parameters.ToArray(), ", "));
					SQLiteHelper.Delete(ConnectionString, "LogMessage", whereClause, sqLiteParameters.ToArray());
					count = 0;
					parameters.Clear();
				}
			}

			string whereClause2 = string.Format("ID IN ({0})", StringUtils.Concat(parameters.ToArray(), ", "));
			SQLiteHelper.Delete(ConnectionString, "LogMessage", whereClause2, sqLiteParameters.ToArray());
		}
		/// <summary>
		/// Casts the stored Category integer back to LocalLogType to get its localized text.
		/// </summary>
		public static string GetEnumTypeText(int type)
		{
			return LocalizationService.GetEnumText<LocalLogType>((LocalLogType)type);
		}

		/// <summary>
		/// Set while InsertLog runs. A nested call made during that time returns without inserting,
		/// so logging triggered from inside an insert cannot recurse.
		/// </summary>
		private static bool insertingLog = false;

		public static void InsertLog(LocalLogType logType, string logMessage)
		{
			if (insertingLog)
			{
				return;
			}
			insertingLog = true;
			try
			{
				EnsureInitialized();
                List<SQLiteParameter> sqLiteParameters = new List<SQLiteParameter>();
				sqLiteParameters.Add(new SQLiteParameter("@Version", ApplicationService.Version + " - " + LocalLogManager.RunningArchitectureBit));
				sqLiteParameters.Add(new SQLiteParameter("@Category", (int)logType));
				sqLiteParameters.Add(new SQLiteParameter("@Message", logMessage));
				// ID and CreationDate are left out because the table fills them itself, with an
				// autoincrement value and the local current time.
				SQLiteHelper.ExecuteNonQuery(ConnectionString, "INSERT INTO LogMessage (Version, Category, Message) VALUES(@Version, @Category, @Message)", sqLiteParameters.ToArray());
			}
			catch (Exception ex)
			{
				// Insert failures are passed to LogManager and not rethrown to the caller.
				LogManager.LogDebug(ex);
			}
			finally
			{
				insertingLog = false;
			}
		}

		/// <summary>
		/// Conditions are ANDed: the grouped type list, a substring LIKE on Message, a whole-day
		/// date range only when both dates are set, and an exact Version match.
		/// </summary>
		public static DataTable SelectLog(LocalLogFilter filter)
		{
			EnsureInitialized();
            List<string> filters = new List<string>();
            List<SQLiteParameter> sqLiteParameters = new List<SQLiteParameter>();

			if (filter.Type.Count > 0)
			{
				filters.Add(GetTypeParameters(filter, sqLiteParameters));
			}

			if (!string.IsNullOrEmpty(filter.Message))
			{
				filters.Add("Message LIKE @Message");
				sqLiteParameters.Add(new SQLiteParameter("@Message", string.Concat(new string[]
				{
					"%",
					filter.Message,
					"%"
				})));
			}

			if (filter.StartDate.HasValue && filter.EndDate.HasValue)
			{
				filters.Add("CreationDate BETWEEN @StartDate AND @EndDate");
				sqLiteParameters.Add(new SQLiteParameter("@StartDate", DateUtils.GetStartOfDay(filter.StartDate.Value)));
				sqLiteParameters.Add(new SQLiteParameter("@EndDate", DateUtils.GetEndOfDay(filter.EndDate.Value)));
			}

			if (!string.IsNullOrEmpty(filter.Version))
			{
				filters.Add("Version = @Version");
				sqLiteParameters.Add(new SQLiteParameter("@Version", filter.Version));
			}
			string text = GetLocalLogSelect(filters);
			dataTableQuery = SQLiteHelper.GetDataTable(ConnectionString, text, sqLiteParameters.ToArray());
			
			return dataTableQuery;
		}

		/// <summary>
		/// Checks only that the file exists; an existing file is used as is, without checking for
		/// the table.
		/// </summary>
		private static void EnsureInitialized()
		{
			if (!SQLiteHelper.DatabaseExists(FileService.DbLogFileName))
			{
				InitializeDb();
			}
		}
		private static string GetLocalLogSelect(List<string> list)
		{
			string text = "SELECT * FROM LogMessage";
			if (list.Count >= 1)
			{
				text = text + " WHERE " + StringUtils.Concat(list.ToArray(), " AND ");
			}
			return text;
		}
		private static string GetTypeParameters(LocalLogFilter filter, List<SQLiteParameter> listSqLiteParameters)
		{
            List<string> paramList = new List<string>();
			for (int i = 0; i < filter.Type.Count; i++)
			{
				var text = "@Category" + i.ToString();
				paramList.Add("Category = " + text);
				listSqLiteParameters.Add(new SQLiteParameter(text, filter.Type[i]));
			}
			return "(" + StringUtils.Concat(paramList.ToArray(), " OR ") + ")";
		}
		/// <summary>
		/// CreationDate defaults to SQLite's local current time, which is the value that the
		/// BETWEEN, before and after comparisons test.
		/// </summary>
		private static void InitializeDb()
		{
			SQLiteConnection.CreateFile(FileService.DbLogFileName);
			string cmdText = "CREATE TABLE LogMessage(\r\n" +
                "                ID INTEGER PRIMARY KEY AUTOINCREMENT, \r\n" +
                "                CreationDate Datetime NOT NULL DEFAULT (datetime('now', 'localtime')),\r\n" +
                "                Version TEXT NOT NULL,\r\n" +
                "                Category INTEGER NOT NULL,\r\n" +
                "                Message TEXT NOT NULL\r\n" +
                "            );";
			SQLiteHelper.ExecuteNonQuery(ConnectionString, cmdText);
		}
	}
}
