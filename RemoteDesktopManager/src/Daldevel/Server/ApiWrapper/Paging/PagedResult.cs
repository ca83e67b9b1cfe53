using System;
using System.Collections.Generic;

namespace Daldevel.Server.ApiWrapper.Paging
{
    /// <summary>One page of a server list.</summary>
    public class PagedResult<T>
    {
        public List<T> Data { get; set; } = new();

        public int CurrentPage { get; set; }

        public int PageSize { get; set; }

        public int TotalCount { get; set; }

        public int TotalPage { get; set; }

        public object AdditionalData { get; set; }
    }
}
