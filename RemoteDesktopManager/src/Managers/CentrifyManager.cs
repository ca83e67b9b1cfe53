/*
 * Runs a multi-step login against a tenant's REST authentication API and keeps one authenticated
 * REST client for each tenant URL and username pair. StartAuthentication sets the current key,
 * then either reuses a cached client or opens a session through FirstAuthentication and hands its
 * challenges to the UI. AdvanceForMech answers or polls those challenges on the client found by
 * that key. GetAuthenticationClient, GetAccountCredentials and RemoveFailedCentrifyConnection all
 * act on the key set by the latest StartAuthentication, so that call must come first.
 */
#region

	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Timers;
	using System.Xml.Serialization;
	using Daldevel.RemoteDesktopManager.Services;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Timer = System.Timers.Timer;

	#endregion

	namespace Daldevel.RemoteDesktopManager.Managers
	{
		public static partial class CentrifyManager
		{
			/// <summary>
			/// Clients are added only after a session has started. An entry is removed again when
			/// its challenge dialog is cancelled or when a later call on it throws.
			/// </summary>
			private static readonly IDictionary<string, CentrifyRestClient> centrifyCredentialAuthenticationClients = new Dictionary<string, CentrifyRestClient>();
			/// <summary>
			/// Stays null until StartAuthentication runs. A dictionary never holds a null key, so
			/// in that state GetAuthenticationClient finds nothing and returns null.
			/// </summary>
			private static string latestHostAndUsername;

			public static Dictionary<string, dynamic> AdvanceForMech(bool persistantLogin, Dictionary<string, dynamic> mech = null, string mfaAnswer = null,
				bool answer = false, bool reset = false)
			{
				var restClient = GetAuthenticationClient();
				if (restClient == null) return null;
				Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>();
				parameters["TenantId"] = restClient.TenantId;
				parameters["SessionId"] = restClient.SessionId;
				parameters["PersistentLogin"] = persistantLogin;
				var action = String.Empty;
				// Reset overrides everything else. When answer is set, it overrides the
				// mechanism's AnswerType: the text "PollOnce" polls, and any other answer is sent
				// as Text. For example, a mech whose AnswerType is "StartOob" with answer false
				// takes the blocking StartOob branch.
				if (!reset)
				{
					if (mech != null && mech.Count > 0)
					{
						parameters["MechanismId"] = mech["MechanismId"];
						action = mech["AnswerType"];
					}
					if (answer)
					{
						if (mfaAnswer == "PollOnce") action = "PollOnce";
						else action = "Text";
					}
				}
				else action = "Reset";
				try
				{
					// An action that matches no case, such as the empty default when mech is null
					// and answer is false, drops out of the switch to the generic error message
					// below.
					switch (action)
					{
						case "Reset":
							parameters["Action"] = "ForgotPassword";
							return restClient.CallApi("/security/advanceauthentication", parameters);
						case "Text":
							parameters["Answer"] = mfaAnswer;
							parameters["Action"] = "Answer";
							return restClient.CallApi("/security/advanceauthentication", parameters);
						// Only starts the out-of-band challenge and returns at once. The caller
						// can then submit Text or PollOnce in later calls.
						case "StartTextOob":
							parameters["Action"] = "StartOOB";
							return restClient.CallApi("/security/advanceauthentication", parameters);
						case "PollOnce":
							parameters["Action"] = "Poll";
							return restClient.CallApi("/security/advanceauthentication", parameters);
						case "StartOob":
							parameters["Action"] = "StartOOB";
							// The start reply is discarded; only the poll replies decide the
							// outcome.
							restClient.CallApi("/security/advanceauthentication", parameters);
							parameters["Action"] = "Poll";
							var maxPasswordValidSeconds = 90;
							var polState = 0;

							Dictionary<String, dynamic> oob;
							do
							{
								// Polls once a second while the challenge stays pending, at most
								// 91 times. Reaching the limit while still pending shows a timeout
								// message and returns null instead of the last poll result.
								oob = restClient.CallApi("/security/advanceauthentication", parameters);
								Thread.Sleep(1000);
								polState++;
							} while (oob["success"] && oob["Result"]["Summary"] == "OobPending" &&
							         polState <= maxPasswordValidSeconds);

							if (polState > maxPasswordValidSeconds && oob["success"] &&
							    oob["Result"]["Summary"] == "OobPending")
							{
								UIManager.ShowErrorMessage(MsgResources.AuthenticationTimedOut);
								return null;
							}

							return oob;
					}
				}
				catch (Exception ex)
				{
					// Any exception, including a missing key in a reply, drops the cached client,
					// so the caller must start authentication again.
					LogManager.LogDebug(ex);
					RemoveFailedCentrifyConnection();
					return null;
				}

				UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
				return null;
			}


			/// <summary>
			/// Returns false with null parts when there is no client or no account ID, but throws a
			/// cancel exception when the account lookup fails. The domain is looked up only for
			/// accounts with a platform. An empty string is returned when that lookup is skipped or
			/// fails.
			/// </summary>
			public static (bool success, string username, string domain) GetAccountCredentials(string accountID)
			{
				var restClient = GetAuthenticationClient();
				if (restClient == null || string.IsNullOrEmpty(accountID)) return (false, null, null);
				(bool success, string username, string platform) accountInformation =
					GetAccountInformation(accountID, restClient);
				(bool success, string domain) domain = (false, null);
				if (!accountInformation.success) throw new UserCancelConnectionException();
				if (!String.IsNullOrEmpty(accountInformation.platform)) domain = GetDomain(accountID, restClient);
				return (true, accountInformation.username, domain.success ? domain.domain : String.Empty);
			}


			public static CentrifyRestClient GetAuthenticationClient()
			{
				var mostRecent =
					centrifyCredentialAuthenticationClients.FirstOrDefault(a => a.Key == latestHostAndUsername);
				// A default key/value pair means no entry matched the latest key.
				if (mostRecent.Equals(new KeyValuePair<string, CentrifyRestClient>())) return null;
				mostRecent = centrifyCredentialAuthenticationClients.FirstOrDefault(a => a.Key == latestHostAndUsername);
				return mostRecent.Value;
			}

			public static (bool success, string password) GetPassword(string accountID)
			{
				(bool success, string password) result = CheckOutPassword(accountID);
				// A failed checkout yields an empty password, not null.
				if (!result.success) return (false, String.Empty);

				return (true, result.password);
			}

			public static void RemoveFailedCentrifyConnection()
			{
				// Only the client under the latest key is dropped; other cached clients stay.
				centrifyCredentialAuthenticationClients.Remove(latestHostAndUsername);
			}

			public static bool StartAuthentication(string tenantURL, string username, string password)
			{
				// The key is a plain concatenation, so tenant "tenant1" with user "bob" gives
				// "tenant1bob". A cached key returns true without prompting again.
				latestHostAndUsername = tenantURL + username;
				if (centrifyCredentialAuthenticationClients.ContainsKey(latestHostAndUsername)) return true;
				CentrifyRestClient restClient = FirstAuthentication(tenantURL, username);
				if (restClient == null) return false;
				// The client is cached before the challenge dialog, so GetAuthenticationClient
				// already returns it while the dialog runs. Cancelling the dialog removes the
				// client and throws.
				centrifyCredentialAuthenticationClients.Add(new KeyValuePair<string, CentrifyRestClient>(latestHostAndUsername, restClient));
				CentrifyRestClient AuthenticationClient = restClient;
				if (!Kernel.UIService.ShowCentrifyMultiFactorAuthentication(AuthenticationClient.ChallengeCollection, password))
				{
					RemoveFailedCentrifyConnection();
					throw new UserCancelConnectionException();
				}

				return true;
			}

			private static CentrifyRestClient FirstAuthentication(string tenantURL, string username)
			{
				// If the first reply names a pod host, the endpoint moves to that host over https
				// and the same request is repeated there. The session, tenant and challenges are
				// then read from whichever reply came last.
				CentrifyRestClient restClient = new CentrifyRestClient(tenantURL);
				Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>();
				parameters["User"] = username;
				parameters["Version"] = "1.0";
				Dictionary<string, dynamic> token = null;
				try
				{
					token = restClient.CallApi("/security/startauthentication", parameters);
					if (token["success"] && token["Result"].ContainsKey("PodFqdn"))
					{
						restClient.Endpoint = string.Format("https://{0}", token["Result"]["PodFqdn"]);
						token = restClient.CallApi("/security/startauthentication", parameters);
					}

					restClient.SessionId = token["Result"]["SessionId"];
					restClient.TenantId = token["Result"]["TenantId"];
					restClient.AllowPasswordReset = token["Result"]["ClientHints"].ContainsKey("AllowForgotPassword");
					restClient.ChallengeCollection = token["Result"]["Challenges"];
				}
				catch (Exception ex)
				{
					// Shows the server's Message when a reply carried one. Otherwise, including
					// when token is null, the bare rethrow lands in the outer catch, which shows
					// the exception text instead.
					try
					{
						string message = token?["Message"];
						if (string.IsNullOrEmpty(message))
							throw;
						UIManager.ShowErrorMessage(String.Format(MsgResources.AnErrorOccuredX, message));
					}
					catch
					{
						UIManager.ShowErrorMessage(string.Format(MsgResources.AnErrorOccuredX, ex.Message));
					}

					RemoveFailedCentrifyConnection();
					return null;
				}

				return restClient;
			}
		}
	}
