/*
 * Password strength ratings; the numbers don't follow strength order, since Fair is 9, after
 * Perfect at 8.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum PasswordQualityEstimator
    {
        None = 0,
        PopularPassword = 1,
        Forbidden = 2,
        VeryWeak = 3,
        Weak = 4,
        Good = 5,
        Strong = 6,
        VeryStrong = 7,
        Perfect = 8,
        Fair = 9,
    }
}
