using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Xml.Serialization;
using Daldevel.SpiceworksManagement.Business;

namespace Daldevel.SpiceworksManagement
{
	/// <summary>
	/// A session with a Spiceworks server: signs in with the login form, keeps the session cookie and
	/// reads the device and group lists of its API as XML. Failures are reported in the results, never
	/// thrown.
	/// </summary>
	public class SpiceworksWebClient
	{
		private readonly HttpClient _client;
		private readonly string _host;
		private readonly string _password;
		private readonly string _username;

		/// <summary>
		/// A host given without a scheme is reached over http.
		/// </summary>
		public SpiceworksWebClient(string host, string username, string password)
		{
			_host = (host.Contains("://") ? host : "http://" + host).TrimEnd('/');
			_username = username;
			_password = password;
			_client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });
		}

		public SpiceworksDevicesResult GetDevices()
		{
			return Get<SpiceworksDevices, SpiceworksDevicesResult>("/api/devices.xml", devices => new SpiceworksDevicesResult(devices), (message, xml) => new SpiceworksDevicesResult(message, xml));
		}

		public SpiceworksGroupsResult GetGroups()
		{
			return Get<SpiceworksGroups, SpiceworksGroupsResult>("/api/groups.xml", groups => new SpiceworksGroupsResult(groups), (message, xml) => new SpiceworksGroupsResult(message, xml));
		}

		/// <summary>
		/// The server answers an accepted sign-in with a redirect into the application, and a refused
		/// one with the login page again.
		/// </summary>
		public bool Login()
		{
			try
			{
				var form = new FormUrlEncodedContent(new Dictionary<string, string>
				{
					["pro_user[email]"] = _username,
					["pro_user[password]"] = _password
				});
				using var response = _client.PostAsync(_host + "/pro_users/login", form).GetAwaiter().GetResult();
				var location = response.Headers.Location?.ToString() ?? string.Empty;
				return (int)response.StatusCode is >= 300 and < 400 && !location.Contains("login");
			}
			catch (Exception ex)
			{
				SpiceworksManager.LogSilent(ex);
				return false;
			}
		}

		/// <summary>
		/// Reads one list; a refused request or a reply that isn't the expected XML gives a failed
		/// result holding the reply.
		/// </summary>
		private TResult Get<TList, TResult>(string path, Func<TList, TResult> success, Func<string, string, TResult> failure)
		{
			string xml = null;
			try
			{
				using var response = _client.GetAsync(_host + path).GetAwaiter().GetResult();
				xml = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode)
				{
					return failure($"{(int)response.StatusCode} {response.ReasonPhrase}", xml);
				}

				using var reader = new StringReader(xml);
				return success((TList)new XmlSerializer(typeof(TList)).Deserialize(reader));
			}
			catch (Exception ex)
			{
				SpiceworksManager.LogSilent(ex);
				return failure(ex.Message, xml);
			}
		}
	}
}
