/*
 * Holds account details such as name, company, contact, address and language, all starting null
 * except Newsletter, which starts false.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SaveAccountInfoEntity
    {
        /// <summary>
        /// Empty, so no property gets a starting value here.
        /// </summary>
        public SaveAccountInfoEntity()
        {
        }

        public string Address { get; set; }
        public string City { get; set; }
        public string CompanyName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Fax { get; set; }
        public string FirstName { get; set; }
        public string GravatarEmail { get; set; }
        public string Language { get; set; }
        public string LastName { get; set; }
        public bool Newsletter { get; set; }
        public string Phone { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
    }
}
