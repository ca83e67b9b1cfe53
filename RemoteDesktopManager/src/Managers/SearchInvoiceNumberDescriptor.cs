/*
 * Text search criterion on the invoice number from the connection's meta information; the base
 * descriptor compares it with the search value.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchInvoiceNumberDescriptor
    public class SearchInvoiceNumberDescriptor : SearchTextDescriptor
    {
        public SearchInvoiceNumberDescriptor()
        {
            this.SearchItemType = SearchItemType.InvoiceNumber;
        }

        protected override string GetText(Connection connection)
        {
            return connection.MetaInformation.InvoiceNumber;
        }
    }
    #endregion
}
