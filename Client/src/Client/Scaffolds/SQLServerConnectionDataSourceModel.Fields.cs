using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Client.Scaffolds
{
	public partial class SQLServerConnectionDataSourceModel
	{
		public SQLServerConnectionDataSourceModel(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Wraps the given data source by reference (the data source screens create the model
		/// through this constructor).
		/// </summary>
		public SQLServerConnectionDataSourceModel(SQLServerConnectionDataSource sqlServerConnectionDataSource)
		{
			_sqlServerConnectionDataSource = sqlServerConnectionDataSource;
		}

		public BaseConnectionDataSource DataSource => _sqlServerConnectionDataSource;

		/// <summary>
		/// The name the generated pieces use for the wrapped data source.
		/// </summary>
		private SQLServerConnectionDataSource c06ed4042f4c1392e64e2e84dcedc2639
		{
			get { return _sqlServerConnectionDataSource; }
			set { _sqlServerConnectionDataSource = value; }
		}

		/// <summary>
		/// The Cocoa keys of the exported properties, as in their Export attributes.
		/// </summary>
		private static class NotifyProperties
		{
			public const string UseDBLogin = "useDBLogin";
			public const string User = "user";
			public const string UserCancelled = "userCancelled";
			public const string UserNameEditable = "userNameEditable";
			public const string VersionStamp = "versionStamp";
			public const string WebAppPhysicalPath = "webAppPhysicalPath";
			public const string Yubikey = "yubikey";
		}
	}
}
