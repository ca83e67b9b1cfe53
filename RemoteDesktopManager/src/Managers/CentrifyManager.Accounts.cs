#region

	using System;
	using System.Collections.Generic;
	using Daldevel.RemoteDesktopManager.Business;

	#endregion

	namespace Daldevel.RemoteDesktopManager.Managers
	{
		public static partial class CentrifyManager
		{
			/// <summary>
			/// The vault accounts the signed-in user sees, as the query's result ("Count" and "Results", each with its
			/// "Row" of ID, User and Name), which the account picker lists.
			/// </summary>
			public static (bool success, Dictionary<string, object> accounts) GetAccounts()
			{
				var restClient = GetAuthenticationClient();
				if (restClient == null) return (false, null);
				var result = Query(restClient, "SELECT ID, User, Name FROM VaultAccount ORDER BY Name", null);
				return result == null ? (false, null) : (true, result);
			}

			/// <summary>
			/// Checks the account's password out; the reply's Password is the account's current password.
			/// </summary>
			public static (bool success, string password) CheckOutPassword(string accountID)
			{
				var restClient = GetAuthenticationClient();
				if (restClient == null || string.IsNullOrEmpty(accountID)) return (false, null);
				Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>();
				parameters["ID"] = accountID;
				try
				{
					var reply = restClient.CallApi("/ServerManage/CheckoutPassword", parameters);
					if (!reply["success"])
					{
						LogManager.LogDebug(reply["Message"]);
						return (false, null);
					}

					return (true, reply["Result"]["Password"]);
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return (false, null);
				}
			}

			/// <summary>
			/// The account's user name, and the domain it belongs to (empty for a local account).
			/// </summary>
			private static (bool success, string username, string platform) GetAccountInformation(string accountID, CentrifyRestClient restClient)
			{
				var row = QueryRow(restClient, "SELECT User, DomainID FROM VaultAccount WHERE ID = @ID", accountID);
				return row == null ? (false, null, null) : (true, (string)row["User"], row.ContainsKey("DomainID") ? (string)row["DomainID"] : null);
			}

			private static (bool success, string domain) GetDomain(string accountID, CentrifyRestClient restClient)
			{
				var row = QueryRow(restClient, "SELECT VaultDomain.Name FROM VaultAccount JOIN VaultDomain ON VaultAccount.DomainID = VaultDomain.ID WHERE VaultAccount.ID = @ID", accountID);
				return row == null ? (false, null) : (true, (string)row["Name"]);
			}

			private static Dictionary<string, dynamic> QueryRow(CentrifyRestClient restClient, string script, string accountID)
			{
				var result = Query(restClient, script, accountID);
				if (result == null || result["Count"] < 1) return null;
				return result["Results"][0]["Row"];
			}

			private static Dictionary<string, dynamic> Query(CentrifyRestClient restClient, string script, string accountID)
			{
				Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>();
				parameters["Script"] = script;
				Dictionary<string, dynamic> args = new Dictionary<string, dynamic>();
				args["PageNumber"] = 1;
				args["PageSize"] = 10000;
				args["Limit"] = 10000;
				args["Caching"] = -1;
				if (accountID != null)
				{
					args["Parameters"] = new[] { new Dictionary<string, object> { ["Name"] = "ID", ["Value"] = accountID } };
				}

				parameters["Args"] = args;
				try
				{
					var reply = restClient.CallApi("/RedRock/query", parameters);
					if (!reply["success"])
					{
						LogManager.LogDebug(reply["Message"]);
						return null;
					}

					return reply["Result"];
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return null;
				}
			}
		}
	}
