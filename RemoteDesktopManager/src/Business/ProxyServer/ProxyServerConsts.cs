/*
 * Gathers fixed names and settings for the proxy server: the HTTP header names that
 * ProxyServerClient adds to requests, certificate, installation, event log, service and setup
 * download strings, the default port, and a lookup from service interface type to endpoint string.
 * All values are set when the type initializes and are only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Daldevel.RemoteDesktopManager.Business.ProxyServer
{
	public static class ProxyServerConsts
	{
		public static class HttpHeaders
		{
			public static readonly string ApplicationName = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(317790);

			public static readonly string ApplicationVersion = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(317809);

			public static readonly string Platform = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(317834);
		}

		public const int DefaultPort = 8999;

		public static readonly string CertificateDN = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290230);

		public static readonly string CertificateFriendlyName = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290303);

		public static readonly string CertificateIssuer = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(111148);

		public static readonly string DefaultInstallationFolder = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290477);

		/// <summary>
		/// EventLogName, EventSource and ServiceName are produced by the same call with the same
		/// argument.
		/// </summary>
		public static readonly string EventLogName = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(103504);

		public static readonly string EventSource = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(103504);

		public static readonly string EventSourceDebug = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290536);

		public static readonly string ExecutableName = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290587);

		public static readonly string ServiceName = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(103504);

		public static readonly string SetupDownloadUrl = A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290642);

		/// <summary>
		/// Only IServerManagement and IRemoteManagement are registered, and this class never
		/// modifies the dictionary after initialization.
		/// </summary>
		private static readonly Dictionary<Type, string> serviceEndpoints = new Dictionary<Type, string>
		{
			{
				typeof(IServerManagement),
				A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290826)
			},
			{
				typeof(IRemoteManagement),
				A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(290953)
			}
		};

		/// <summary>
		/// Returns the registered endpoint string, or an empty string for a null or unregistered
		/// type instead of throwing, so callers should treat an empty result as not found.
		/// </summary>
		public static string GetServiceEndpoint(Type type)
		{
			bool isRegistered = type != null && ProxyServerConsts.serviceEndpoints.ContainsKey(type);
			string result;
			if (isRegistered)
			{
				result = ProxyServerConsts.serviceEndpoints[type];
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}
	}
}
