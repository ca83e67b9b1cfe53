/*
 * Treats two GridColumnInfo values of the same runtime type as equal when their Name matches. A
 * null on either side, even two nulls, is never equal, and hashing uses Name only.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Windows;

internal class GridColumnInfoEqualityComparer : IEqualityComparer<GridColumnInfo>
{
    public bool Equals(GridColumnInfo x, GridColumnInfo y)
    {
        if (ReferenceEquals(x, null)) return false;
        if (ReferenceEquals(y, null)) return false;
        if (x.GetType() != y.GetType()) return false;
        return x.Name == y.Name;
    }

    public int GetHashCode(GridColumnInfo obj)
    {
        return HashCode.Combine(obj.Name);
    }
}
