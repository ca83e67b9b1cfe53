#region

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.Net.Http;
	using System.Text;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	#endregion

	namespace Daldevel.RemoteDesktopManager.Business
	{
		/// <summary>
		/// The REST client of a Centrify tenant: each call posts its parameters as JSON to the tenant's endpoint and
		/// reads the reply ("success", "Result", "Message") into dictionaries, lists and values. The session cookie the
		/// tenant sets after sign-in is kept for the next calls.
		/// </summary>
		public class CentrifyRestClient
		{
			private readonly HttpClient httpClient;

			public CentrifyRestClient(string tenantURL)
			{
				Endpoint = tenantURL.Contains("://") ? tenantURL.TrimEnd('/') : "https://" + tenantURL.TrimEnd('/');
				httpClient = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
				httpClient.DefaultRequestHeaders.Add("X-CENTRIFY-NATIVE-CLIENT", "true");
			}

			public bool AllowPasswordReset { get; set; }

			public dynamic ChallengeCollection { get; set; }

			public string Endpoint { get; set; }

			public string SessionId { get; set; }

			public string TenantId { get; set; }

			public Dictionary<string, dynamic> CallApi(string method, Dictionary<string, dynamic> parameters)
			{
				using var content = new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json");
				using var response = httpClient.PostAsync(Endpoint + method, content).GetAwaiter().GetResult();
				var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

				return (Dictionary<string, dynamic>)ToValue(JToken.Parse(body));
			}

			private static object ToValue(JToken token)
			{
				switch (token)
				{
					case JObject obj:
						return obj.Properties().ToDictionary(p => p.Name, p => (dynamic)ToValue(p.Value));
					case JArray array:
						return array.Select(ToValue).ToList();
					case JValue value:
						return value.Value;
					default:
						return null;
				}
			}
		}
	}
