/*
 * Base SELROVIA sub data source with do-nothing defaults. IsRemote is false, adding and clearing
 * do nothing, and GetMRUs returns a new empty list on each call rather than null.
 */
using System.Collections.Generic;
using System.Security;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SELROVIASubDataSource : SubDataSource
    {
        public virtual bool IsRemote => false;

        public virtual void AddSELROVIA(Connection connection)
        {
            
        }

        public virtual void ClearMRUs()
        {

        }

        public virtual List<SELROVIAConnection> GetMRUs()
        {
            return new List<SELROVIAConnection>();
        }
    }
}
