/*
 * Scale factors whose int values equal the percentage, so SF150 is 150.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum DesktopScaleFactor : int
    {
        SF100 = 100,
        SF125 = 125,
        SF150 = 150,
        SF175 = 175,
        SF200 = 200,
        SF250 = 250,
        SF300 = 300
    }
}
