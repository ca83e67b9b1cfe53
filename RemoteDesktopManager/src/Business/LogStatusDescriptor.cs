/*
 * Status descriptor for logs, built empty or from an id and name.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogStatusDescriptor : StatusDescriptor
    {
        public LogStatusDescriptor(string id, string name) : base(id, name)
        {
        }

        public LogStatusDescriptor()
        {
        }
    }
}
