/*
 * Holds the outcome of a database connection test: a code and an optional message. The
 * one-argument constructor leaves the message null. IsOk is true only for the Ok code.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class TestDatabaseConnectionResult
    {
        public TestDatabaseConnectionResult(TestDatabaseConnectionCode code)
        {
            Code = code;
        }

        public TestDatabaseConnectionResult(TestDatabaseConnectionCode code, string message)
        {
            Message = message;
            Code = code;
        }

        public TestDatabaseConnectionCode Code { get; set; }

        public bool IsOk => Code == TestDatabaseConnectionCode.Ok;

        public string Message { get; set; }
    }
}
