/*
 * Contract for fetching companies and credentials from a remote server, identified by its address
 * and API key; GetPassword takes one credential object and returns a bool.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;
using System.Net.Http;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IHuduService : IService
    {
        bool GetPassword(string server, string apiKey, HuduCredential credential);
        /// <summary>
        /// Takes an optional list and a page number that defaults to 1; GetPasswords takes the same
        /// two arguments in reverse order.
        /// </summary>
        List<HuduCompany> GetCompanies(string server, string apiKey, List<HuduCompany> companies = null, int pageNumber = 1);
        List<HuduCredential> GetPasswords(string server, string apiKey, string companyID, int page = 1, List<HuduCredential> credentials = null);
    }
}
