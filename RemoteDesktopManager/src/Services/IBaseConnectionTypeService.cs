/*
 * Connection type services expose descriptors. The generic form hides the base array with a typed
 * one and finds a descriptor by type and subtype.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IBaseConnectionTypeService : IService
    {
        IConnectionTypeDescriptor[] Descriptors { get; }
    }

    public interface IBaseConnectionTypeService<T, D> : IBaseConnectionTypeService where D : IConnectionTypeDescriptor
    {
        new D[] Descriptors { get; }
        D Find(T connectionType, string connectionSubType);
    }
}
