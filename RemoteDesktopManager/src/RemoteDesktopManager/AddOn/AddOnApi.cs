using System;
using System.Collections.Generic;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The add-on API as this application implements it (Local): the factories of the API's classes, by type,
    /// for code that must create one without knowing its constructor.
    /// </summary>
    public class AddOnApi
    {
        public static AddOnApi Local { get; } = new AddOnApi();

        public Dictionary<Type, Func<object>> Classes { get; } = new Dictionary<Type, Func<object>>
        {
            [typeof(ImportItem)] = () => new ImportItem(string.Empty, string.Empty, string.Empty, null),
        };
    }
}
