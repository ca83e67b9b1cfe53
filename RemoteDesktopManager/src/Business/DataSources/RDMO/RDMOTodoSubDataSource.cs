namespace Daldevel.RemoteDesktopManager.Business.DataSources.RDMO
{
    /// <summary>
    /// To-do sub-source for the online edition; it adds nothing to the base class.
    /// </summary>
    public class RDMOTodoSubDataSource : TodoSubDataSource
    {
        #region Constructor

        public RDMOTodoSubDataSource()
            : base()
        {

        }

        #endregion
    }
}
