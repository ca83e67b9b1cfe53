namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A descriptor of one family of entry kinds, whose kind is a value of T.
    /// </summary>
    public interface IConnectionTypeDescriptor<T> : IConnectionTypeDescriptor
    {
        T ConnectionType { get; }
    }
}
