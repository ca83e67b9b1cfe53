using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exports this class to the Objective-C runtime as "DataSourceView". An interface
    /// file refers to the class by that name, so renaming the string breaks loading from the XIB,
    /// while the C# name can change freely.
    /// </summary>
    [Register("DataSourceView")]
    public class DataSourceView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public DataSourceView(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DataSourceView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }

    /// <summary>
    /// The registered name must stay unique across the app. Two managed classes registered under
    /// "AddDataSourceView" would clash in the Objective-C runtime.
    /// </summary>
    [Register("AddDataSourceView")]
    public class AddDataSourceView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public AddDataSourceView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public AddDataSourceView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
    
    /// <summary>
    /// Both constructors must stay. Removing the IntPtr one breaks re-wrapping an existing native
    /// instance.
    /// </summary>
    [Register("LockDataSourceView")]
    public class LockDataSourceView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public LockDataSourceView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public LockDataSourceView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }

    /// <summary>
    /// Without initWithCoder:, unarchiving from the XIB cannot construct this view.
    /// </summary>
    [Register("SelectRepositoryView")]
    public class SelectRepositoryView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public SelectRepositoryView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SelectRepositoryView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
