/*
 * A two-call contract that brackets a loading operation with Start and End.
 */
namespace Client
{
    public interface ILoadManager
    {
        void End();
        void Start();
    }
}
