using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>One page of a PAM list and where it sits in the whole.</summary>
    public class PamPagedResult<T>
    {
        public IEnumerable<T> Data { get; set; }

        public int CurrentPage { get; set; }

        public int PageSize { get; set; }

        public int TotalCount { get; set; }

        public int TotalPage { get; set; }

        public object AdditionalData { get; set; }
    }
}
