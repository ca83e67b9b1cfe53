/*
 * Provides a base for clients that call a proxy server's HTTP API and read typed results. A
 * subclass supplies the server Uri. Get and Post build the address with GetUrl and create the
 * request with CreateRequest, which for Post also writes the serialized body immediately.
 * SendRequest then reads the response and deserializes it into T. Optional client application
 * info, held for the object's lifetime, adds identifying headers to every request.
 */
using System;
using System.IO;
using System.Net;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.ProxyServer
{
	public abstract class ProxyServerClient
	{
		public abstract Uri Uri
		{
			get;
		}

		protected ProxyServerClient(ClientApplicationInfo cliInfo)
		{
			this.cliInfo = cliInfo;
		}

		protected T Get<T>(string apiUrl)
		{
			HttpWebRequest request = this.CreateRequest(this.GetUrl(apiUrl), A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(19650), null);
			return this.SendRequest<T>(request);
		}

		protected T Post<T>(string apiUrl, object body)
		{
			HttpWebRequest request = this.CreateRequest(this.GetUrl(apiUrl), A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(2071), body);
			return this.SendRequest<T>(request);
		}

		private static string LoadStream(Stream stream)
		{
			string result;
			using (StreamReader streamReader = new StreamReader(stream))
			{
				result = streamReader.ReadToEnd();
			}
			return result;
		}

		/// <summary>
		/// Headers, method and timeout are set before the request stream is opened, because
		/// HttpWebRequest rejects those changes once GetRequestStream has been called. The timeout
		/// is 5 minutes, that is 300000 ms. Null content sends no body.
		/// </summary>
		private HttpWebRequest CreateRequest(string url, string method, object content = null)
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
			httpWebRequest.ContentType = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290111);
			httpWebRequest.Accept = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290128);
			httpWebRequest.Method = method;
			httpWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
			httpWebRequest.Timeout = (int)TimeSpan.FromMinutes(5.0).TotalMilliseconds;
			// Without client info, the three application headers are simply left out.
			bool hasClientInfo = this.cliInfo != null;
			if (hasClientInfo)
			{
				httpWebRequest.Headers.Add(ProxyServerConsts.HttpHeaders.ApplicationVersion, this.cliInfo.Version);
				httpWebRequest.Headers.Add(ProxyServerConsts.HttpHeaders.ApplicationName, this.cliInfo.ApplicationName);
				httpWebRequest.Headers.Add(ProxyServerConsts.HttpHeaders.Platform, this.cliInfo.PlatformName);
			}
			bool hasContent = content != null;
			if (hasContent)
			{
				using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
				{
					string value = SerializationManager.SaveObjectToString(content);
					streamWriter.Write(value);
					streamWriter.Flush();
					streamWriter.Close();
				}
			}
			return httpWebRequest;
		}

		/// <summary>
		/// Trailing slashes are trimmed, and the prefix is added when apiUrl does not already start
		/// with it; the check uses the untrimmed apiUrl. The result is appended directly to Uri's
		/// string form, with no further separator handling.
		/// </summary>
		private string GetUrl(string apiUrl)
		{
			string path = apiUrl.TrimEnd(new char[]
			{
				'/'
			});
			bool needsPrefix = !apiUrl.StartsWith(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(2469));
			if (needsPrefix)
			{
				path = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(2469) + path;
			}
			return this.Uri + path;
		}

		/// <summary>
		/// A status other than OK, or a missing stream, is logged and yields default(T). Error
		/// statuses that make GetResponse throw WebException are not caught here and reach the
		/// caller. A body that fails to deserialize is also logged and yields default(T), so
		/// callers can get null for reference types without any exception.
		/// </summary>
		private T SendRequest<T>(HttpWebRequest request)
		{
			using (HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse())
			{
				Stream responseStream = httpWebResponse.GetResponseStream();
				bool isOkWithStream = responseStream != null && httpWebResponse.StatusCode == HttpStatusCode.OK;
				if (!isOkWithStream)
				{
					Kernel.LogService.LogSilentError(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290173) + httpWebResponse.StatusCode);
					return default(T);
				}
				string value = ProxyServerClient.LoadStream(responseStream);
				T result;
				try
				{
					result = (T)((object)SerializationManager.LoadObjectFromString(value, typeof(T), false, null));
				}
				catch (Exception exception)
				{
					result = default(T);
					bool logged = Kernel.LogService.LogSilentError(exception);
				}
				return result;
			}
		}

		/// <summary>
		/// May be null, which only skips the application headers in CreateRequest.
		/// </summary>
		private readonly ClientApplicationInfo cliInfo;
	}
}
