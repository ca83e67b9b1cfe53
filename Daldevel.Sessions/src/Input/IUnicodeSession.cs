/*
 * Accepts single Unicode characters as input and returns a boolean result.
 */
namespace Daldevel.Sessions.Input
{
    public interface IUnicodeSession
    {
        bool HandleUnicode(char @char);
    }
}
