/*
 * Holds an NSMutableDictionary, created with capacity 2, that subclasses fill with uint values
 * boxed as NSNumber under NSString keys and read back as uint; a null key throws
 * ArgumentNullException.
 */
using System;

internal class HandleTableBase
{
    protected HandleTableBase()
    {
        Table = new NSMutableDictionary(2);
    }

    public NSMutableDictionary Table { get; private set; }

    protected void SetHandleValue(NSString key, uint value)
    {
        if (key == null)
            throw new ArgumentNullException(nameof(key));

        Table.SetObject(new NSNumber(value), key);
    }

    protected uint GetHandleValue(NSString key)
    {
        if (key is null)
            throw new ArgumentNullException(nameof(key));

        return NSNumber.GetUInt32Value(Table.ObjectForKey(key.Handle));
    }
}
