/*
 * Setting page contract that also carries a Connection and can save its values into a given
 * connection.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Interfaces
{
    public interface IConnectionSettingPage : ISettingPage, IEngine
    {       
        #region Properties

        Connection Connection { get; set; }
        
        #endregion

        #region Methods Fct

        /// <summary>
        /// The target connection is passed in, so it may differ from the Connection property.
        /// </summary>
        bool SaveInConnection(Connection connectionToSave);
        
        #endregion

    }
}
