/*
 * Wraps a DefaultSecurityProvider in the security-provider model: the typed property casts and
 * writes the base class's baseSecurityProvider field, and a peer created from a native handle gets
 * a new, empty provider.
 */
namespace Client.Scaffolds
{
	using System.CodeDom.Compiler;
	using System.Runtime.CompilerServices;
	using Daldevel.RemoteDesktopManager.Localizations;
	using Foundation;
	using ObjCRuntime;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;

	public class DefaultSecurityProviderModel : BaseSecurityProviderModel
	{
		protected DefaultSecurityProvider defaultSecurityProvider { get => (DefaultSecurityProvider)this.baseSecurityProvider; set => this.baseSecurityProvider = value; }

		public DefaultSecurityProviderModel(NativeHandle handle) : base(handle)
		{
			this.defaultSecurityProvider = new DefaultSecurityProvider();
		}
		
		public DefaultSecurityProviderModel(ConnectionEngine engine, DefaultSecurityProvider defaultSecurityProvider)
		{
			this.defaultSecurityProvider = defaultSecurityProvider;
			this.engine = engine;
		}
		
		protected DefaultSecurityProviderModel()
		{
		}
		readonly ConnectionEngine engine;
	}
}
