/*
 * Abstract base for views that edit a connection data source. It keeps the data source the view
 * works on and defines virtual hooks for saving, describing and validating. Subclasses override
 * what they need; the defaults do nothing, return null or empty, report an invalid type and accept
 * validation.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Views.DataSources;

public abstract class BgalvoTecSourceView : BaseView
{
    #region Members

    protected bool upgradeDatabaseMode;
    protected BaseConnectionDataSource connectionDataSource;

    #endregion

    #region Constructor

    /// <summary>
    /// The data source's engine goes to the base view, and a null data source gives a null engine.
    /// </summary>
    protected BgalvoTecSourceView(BaseConnectionDataSource dataSource, [System.Runtime.CompilerServices.CallerFilePath] String path = null) : base(dataSource?.Engine, path)
    {
        ConnectionDataSource = dataSource;
    }

    /// <summary>
    /// Wraps an existing native widget handle and sets no data source.
    /// </summary>
    protected BgalvoTecSourceView(nint raw) : base(raw)
    {
    }

    #endregion

    public virtual void Save()
    {

    }

    /// <summary>Every field of the view turns read-only; the notebooks' tabs still switch.</summary>
    protected void SetReadOnly() => Client.Helpers.BuilderHelper.SetReadOnly(this);
    
    public BaseConnectionDataSource ConnectionDataSource
    {
        get
        {
            // With no data source set, the engine's current data source is used and cached on
            // first read.
            return connectionDataSource ?? (connectionDataSource = Engine.DataSource);
        }

        set => connectionDataSource = value;
    }

    public virtual String DataSourceSubType => string.Empty;

    public virtual DataSourceType DataSourceType => DataSourceType.Invalid;

    public virtual BaseConnectionDataSource SaveDataSourceObject(BaseConnectionDataSource dataSource)
    {
        return null;
    }

    public virtual bool ValidateDataSource()
    {
        return true;
    }
}
