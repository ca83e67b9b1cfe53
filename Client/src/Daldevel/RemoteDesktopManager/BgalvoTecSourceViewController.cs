using System;
using System.Linq;
using System.Reflection;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Base of the settings pages of one data source. The page edits the data source through its
	/// model (exported as "connectionDataSource" for the controls' bindings): the scaffold model
	/// whose constructor takes this kind of data source. Pages with a typed model hide
	/// ConnectionDataSource with their own property over this one.
	/// </summary>
	public class BgalvoTecSourceViewController : BaseViewController
	{
		private NSObject connectionDataSource;
		private bool readOnly;

		public BgalvoTecSourceViewController(IntPtr handle) : base(handle)
		{
		}

		public BgalvoTecSourceViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BgalvoTecSourceViewController(NSCoder coder) : base(coder)
		{
		}

		public BgalvoTecSourceViewController(BaseConnectionDataSource dataSource)
		{
			SetDataSource(dataSource);
		}

		public BgalvoTecSourceViewController(ConnectionEngine engine, BaseConnectionDataSource dataSource) : base(engine)
		{
			SetDataSource(dataSource);
		}

		public BgalvoTecSourceViewController(string nibName, NSBundle bundle, BaseConnectionDataSource dataSource) : base(nibName, bundle)
		{
			SetDataSource(dataSource);
		}

		/// <summary>Settings meant for development only are shown on a development computer.</summary>
		protected bool IsDevelopmentComputer => Kernel.SystemService.IsDevelopmentComputer;

		[Export("DataSource")]
		public BaseConnectionDataSource DataSource { get; private set; }

		[Export("connectionDataSource")]
		public NSObject ConnectionDataSource
		{
			get { return connectionDataSource; }
			set
			{
				WillChangeValue("connectionDataSource");
				connectionDataSource = value;
				DidChangeValue("connectionDataSource");
			}
		}

		/// <summary>
		/// Whether the page only shows the settings; its controls bind their enabled state to it.
		/// </summary>
		[Export("isReadOnly")]
		public bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				WillChangeValue("isReadOnly");
				readOnly = value;
				DidChangeValue("isReadOnly");
			}
		}

		private void SetDataSource(BaseConnectionDataSource dataSource)
		{
			DataSource = dataSource;
			ConnectionDataSource = dataSource == null ? null : CreateModel(dataSource);
		}

		/// <summary>
		/// The scaffold model of the data source's own kind, or null when there is none.
		/// </summary>
		private static NSObject CreateModel(BaseConnectionDataSource dataSource)
		{
			var type = dataSource.GetType();
			var modelType = typeof(IConnectionDataSourceModel).Assembly.GetTypes().FirstOrDefault(t =>
				typeof(IConnectionDataSourceModel).IsAssignableFrom(t) && typeof(NSObject).IsAssignableFrom(t) && !t.IsAbstract &&
				t.GetConstructor(new[] { type }) != null);

			return modelType == null ? null : (NSObject)modelType.GetConstructor(new[] { type }).Invoke(new object[] { dataSource });
		}
	}
}
