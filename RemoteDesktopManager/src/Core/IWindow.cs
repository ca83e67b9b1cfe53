namespace Core
{
    /// <summary>
    /// A front end's window, handed to the services as the parent of what they show.
    /// </summary>
    public interface IWindow
    {
    }
}
