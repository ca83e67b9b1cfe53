/*
 * Wraps one value behind a Lock owned by each instance. The getter and the setter both take that
 * Lock, so a read never overlaps a write and always sees one whole stored value, even for large
 * structs.
 */
using System.Threading;

namespace Daldevel.Protocols;

/// <summary>
/// Thread safe property wrapper.
/// </summary>
/// <typeparam name="T"></typeparam>
class DynamicProperty<T>
{
    private T value;
    private readonly Lock mutex = new();
    
    public DynamicProperty(T initial) {
        value = initial;
    }

    public T Value
    {
        get {
            using (mutex.EnterScope())
            {
                return value;
            }
        }
        
        set
        {
            using (mutex.EnterScope())
            {
                this.value = value;
            }
        }
    }
}
