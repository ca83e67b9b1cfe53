/*
 * Attribute kinds of an X.509 distinguished name, numbered from Raw at zero.
 */
namespace Daldevel.Wayk.Net
{
    public enum RelativeDistinguishedName
    {
        Raw = 0,

        Country,

        Organization,

        OrganizationalUnit,

        Locality,

        State,

        CommonName,
    }
}
