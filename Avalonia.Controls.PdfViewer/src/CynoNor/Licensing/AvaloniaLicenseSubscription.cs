/*
 * Subscription tiers numbered from 1; Trial, Business and Enterprise follow as 3, 4 and 5.
 */
namespace CynoNor.Licensing;

enum AvaloniaLicenseSubscription
{
    Community = 1,
    Indie = 2,
    Trial,
    Business,
    Enterprise
}
