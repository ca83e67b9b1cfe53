// Stand-in for the maker's network scan library (not in the first commit): the scanner the network scan views
// call. Start probes every IPv4 address from StartAddress to EndAddress on a background thread with a TCP connect
// to the known session ports and raises FoundService for each open one; ResolveIP looks the host name up by reverse
// DNS. UseZeroConf is kept but browses nothing (no multicast DNS discovery in this stand-in).
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.NetworkManagement.NetworkScan
{
	public class DetectedService
	{
		public string hostname;
		public string ip;
		public ConnectionType type;
	}

	public delegate void FoundServiceHandler(DetectedService service);

	public class NetworkScanner
	{
		private static readonly (int Port, ConnectionType Type, string Scheme)[] Ports =
		{
			(3389, ConnectionType.RDPConfigured, null), (22, ConnectionType.SSHShell, null), (23, ConnectionType.Telnet, null),
			(5900, ConnectionType.VNC, null), (21, ConnectionType.Ftp, null),
			(80, ConnectionType.WebBrowser, "http"), (443, ConnectionType.WebBrowser, "https"),
		};

		private CancellationTokenSource cancellation;

		public event FoundServiceHandler FoundService;

		public IPAddress StartAddress { get; set; }
		public IPAddress EndAddress { get; set; }
		public IPAddress BroadcastAddress { get; set; }
		public bool ResolveIP { get; set; }
		public bool UseZeroConf { get; set; }
		public int Timeout { get; set; } = 300;

		public UnicastIPAddressInformation[] getNetworkInterfaces()
		{
			return NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				.SelectMany(n => n.GetIPProperties().UnicastAddresses)
				.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && a.IPv4Mask != null)
				.ToArray();
		}

		public IPAddress getBroadcastAddress(UnicastIPAddressInformation address) => calculateBroadcastAddress(address.Address, address.IPv4Mask);

		public IPAddress getStartAddress(UnicastIPAddressInformation address)
		{
			uint network = ToUInt(address.Address) & ToUInt(address.IPv4Mask);
			return ToAddress(network + 1);
		}

		public IPAddress getEndAddress(UnicastIPAddressInformation address) => ToAddress(ToUInt(getBroadcastAddress(address)) - 1);

		public IPAddress calculateBroadcastAddress(IPAddress address, IPAddress mask) => ToAddress(ToUInt(address) | ~ToUInt(mask));

		public void Start()
		{
			Stop();
			var source = this.cancellation = new CancellationTokenSource();
			uint first = ToUInt(StartAddress), last = ToUInt(EndAddress);
			Task.Run(() =>
			{
				try
				{
					Parallel.For((long)first, (long)last + 1, new ParallelOptions { MaxDegreeOfParallelism = 32, CancellationToken = source.Token },
						i => Probe(ToAddress((uint)i), source.Token));
				}
				catch (OperationCanceledException)
				{
				}
			});
		}

		public void Stop()
		{
			this.cancellation?.Cancel();
			this.cancellation = null;
		}

		private void Probe(IPAddress address, CancellationToken token)
		{
			string hostname = null;
			foreach (var (port, type, scheme) in Ports)
			{
				if (token.IsCancellationRequested || !IsOpen(address, port))
				{
					continue;
				}

				if (hostname == null)
				{
					hostname = string.Empty;
					if (ResolveIP)
					{
						try { hostname = Dns.GetHostEntry(address).HostName; } catch (SocketException) { }
					}
				}

				string name = scheme == null ? hostname : scheme + "://" + (string.IsNullOrEmpty(hostname) ? address.ToString() : hostname);
				FoundService?.Invoke(new DetectedService { hostname = name, ip = address.ToString(), type = type });
			}
		}

		private bool IsOpen(IPAddress address, int port)
		{
			using var client = new TcpClient();
			try
			{
				return client.ConnectAsync(address, port).Wait(Timeout) && client.Connected;
			}
			catch (AggregateException)
			{
				return false;
			}
		}

		private static uint ToUInt(IPAddress address)
		{
			byte[] b = address.GetAddressBytes();
			return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
		}

		private static IPAddress ToAddress(uint value) => new IPAddress(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
	}
}
