/*
 * Marks the SQL Server attachment data source as supported, with attachment history and private
 * attachments enabled.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class SQLServerAttachmentSubDataSource : DatabaseAttachmentSubDataSource
{
    public override bool IsAttachmentHistorySupported => true;

    public override bool IsPrivateAttachmentSupported => true;

    public override bool IsSupported => true;
}
