using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A recently used list of strings, the latest first, without duplicates and at most MaxItem long.
    /// </summary>
    [Serializable]
    public class SELROVIAStrings
    {
        public int MaxItem { get; set; } = 10;

        public List<string> Values { get; set; } = new List<string>();

        public string First => Values.FirstOrDefault();

        public void Add(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            Values.Remove(value);
            Values.Insert(0, value);
            while (MaxItem > 0 && Values.Count > MaxItem)
            {
                Values.RemoveAt(Values.Count - 1);
            }
        }
    }
}
