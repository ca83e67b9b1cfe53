/*
 * Models one serializable step run around a VPN connection and renders it as Windows shell text,
 * once for after connecting and once for before disconnecting. VPNConnectionCommandType picks the
 * form: a route add or delete built from the Route fields, a timeout built from Delay, or, for any
 * other type, the free text in AfterConnect or BeforeDisconnect with "$GATEWAY$" replaced. A
 * direction whose enabled flag is false yields null.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	public class VPNConnectionCommand
	{
		/// <summary>
		/// These defaults mirror the DefaultValue attributes below, so a fresh instance is an
		/// enabled Route command with empty route fields.
		/// </summary>
		public VPNConnectionCommand()
		{
			// Default values
			Name = string.Empty;
			AfterConnect = string.Empty;
			BeforeDisconnect = string.Empty;
			RouteIP = string.Empty;
			RouteInterface = string.Empty;
			RouteMask = string.Empty;
			RouteMetric = string.Empty;
			RouteGateway = string.Empty;
			RouteIsGatewayVpnIp = true;
			Delay = 1000;
			IsAfterConnectCommandEnabled = true;
			IsBeforeDisconnectCommandEnabled = true;
			RunAsAdmin = true;
			RunIn64Bits = true;
			VPNConnectionCommandType = VPNConnectionCommandType.Route;
		}

		[DefaultValue("")]
		public string AfterConnect { get; set; }

		[DefaultValue("")]
		public string BeforeDisconnect { get; set; }

		/// <summary>
		/// Used only by the Delay type, where it goes unchanged into timeout /T.
		/// </summary>
		[DefaultValue(1000)]
		public int Delay { get; set; }

		[DefaultValue(true)]
		public bool IsAfterConnectCommandEnabled { get; set; }

		[DefaultValue(true)]
		public bool IsBeforeDisconnectCommandEnabled { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		[DefaultValue("")]
		public string RouteGateway { get; set; }

		[DefaultValue("")]
		public string RouteIP { get; set; }

		[DefaultValue("")]
		public string RouteInterface { get; set; }

		[DefaultValue(true)]
		public bool RouteIsGatewayVpnIp { get; set; }

		[DefaultValue("")]
		public string RouteMask { get; set; }

		[DefaultValue("")]
		public string RouteMetric { get; set; }

		[DefaultValue(true)]
		public bool RunAsAdmin { get; set; }

		[DefaultValue(true)]
		public bool RunIn64Bits { get; set; }

		[DefaultValue(VPNConnectionCommandType.Route)]
		public VPNConnectionCommandType VPNConnectionCommandType { get; set; }

		public string GetAfterConnectShellCommand(string gatewayPlaceHolder = "$GATEWAY$")
		{
			if (!IsAfterConnectCommandEnabled)
			{
				return null;
			}

			if (VPNConnectionCommandType == VPNConnectionCommandType.Route)
			{
				var sb = new StringBuilder();
				// route add 192.168.1.0 MASK 255.255.255.0 172.30.80.1 METRIC 18
				// route add 192.168.1.0 MASK 255.255.255.0 172.30.80.1 METRIC 18 IF 8
				sb.AppendFormat("route ADD {0} ", RouteIP);
				if (!string.IsNullOrEmpty(RouteMask))
                    sb.AppendFormat("MASK {0} ", RouteMask);

                // When the gateway is the VPN IP, RouteGateway is ignored and the caller's
                // placeholder is written instead, so an empty placeholder leaves out the gateway
                // entirely.
                if (RouteIsGatewayVpnIp)
                {
                    if (!string.IsNullOrEmpty(gatewayPlaceHolder))
                        sb.AppendFormat("{0} ", gatewayPlaceHolder);
                }
                else if (!string.IsNullOrEmpty(RouteGateway))
                    sb.AppendFormat("{0} ", RouteGateway);

                if (!string.IsNullOrEmpty(RouteMetric))
                    sb.AppendFormat("METRIC {0} ", RouteMetric);
                if (!string.IsNullOrEmpty(RouteInterface))
                    sb.AppendFormat("IF {0} ", RouteInterface);
                return sb.ToString();
			}
			if (VPNConnectionCommandType == VPNConnectionCommandType.Delay)
			{
				return string.Format("timeout /NOBREAK /T {0} ", Delay);
			}

			// Only free text gets substitution, and a null AfterConnect returns null through the
			// null-conditional.
			return AfterConnect?.Replace("$GATEWAY$", gatewayPlaceHolder);
		}

		public string GetBeforeDisconnectShellCommand(string gatewayPlaceHolder = "$GATEWAY$")
		{
			if (!IsBeforeDisconnectCommandEnabled)
			{
				return null;
			}

			// Deletion needs only the destination, so mask, gateway, metric and interface are not
			// used.
			if (VPNConnectionCommandType == VPNConnectionCommandType.Route)
			{
				//route delete 192.168.1.0
				return "route DELETE " + RouteIP;
			}
			if (VPNConnectionCommandType == VPNConnectionCommandType.Delay)
			{
				return string.Format("timeout /NOBREAK /T {0} ", Delay);
			}

			return BeforeDisconnect?.Replace("$GATEWAY$", gatewayPlaceHolder);
		}

		public override string ToString()
		{
			// Both calls use the default placeholder, so "$GATEWAY$" shows literally, and a
			// disabled direction's null formats as an empty string.
			var afterConnect = GetAfterConnectShellCommand();
			var beforeDisconnect = GetBeforeDisconnectShellCommand();

			return string.Format("Q:{0} / B:{1}", afterConnect, beforeDisconnect);
		}
	}
}
