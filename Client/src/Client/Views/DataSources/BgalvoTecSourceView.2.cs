/*
 * Base panel for data source editors: it holds the edited source and gives defaults that derived
 * views override, with an empty subtype, an Undefined type, a Save that does nothing,
 * SaveDataSourceObject returning null and validation that always passes.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.Runtime.CompilerServices;

namespace Client.Views.DataSources;

public class BgalvoTecSourceView : CustomBox
{
	public BaseConnectionDataSource ConnectionDataSource { get; set; }
	public virtual string DataSourceSubType => string.Empty;
    public virtual DataSourceType DataSourceType => DataSourceType.Undefined;
	protected bool upgradeDatabaseMode = false;

	protected BgalvoTecSourceView([CallerFilePath] string path = null) : base(path)
	{
	}

	protected BgalvoTecSourceView(nint raw) : base(raw)
	{
	}

	public virtual void Save()
	{
	}

	public virtual BaseConnectionDataSource SaveDataSourceObject(BaseConnectionDataSource dataSource)
	{
		return null;
	}

	public virtual bool ValidateDataSource()
	{
		return true;
	}
}
