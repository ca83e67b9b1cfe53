/*
 * Provides the embedded connector for AWS console connection entries, which builds the view
 * controller that hosts a session from its connection result.
 */
using System;

using AppKit;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Wayk.Consts;
using Wayk.Native.macOS;

namespace Daldevel.RemoteDesktopManager
{
	[ConnectorForConnectionTypeDescriptor(typeof(AwsConsoleConnectionTypeDescriptor), false)]
	public class EmbeddedAwsConnector : EmbeddedConnector
	{
		public EmbeddedAwsConnector()
		{
		}

		/// <summary>
		/// Any exception from building the controller is logged and null is returned instead of the
		/// view.
		/// </summary>
		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
		{
			try
			{
				var viewController = new EmbeddedAwsViewController(connectionResult);

				return viewController;
			}
			catch (Exception exception)
			{
				LogManager.LogError(exception);
				return null;
			}
		}
	}
}
