/*
 * A password history sub-data-source that reports password age as supported and inherits
 * everything else.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DatabasePasswordHistorySubDataSource : PasswordHistorySubDataSource
    {
        public override bool IsPasswordAgeSupported => true;
    }
}
