/*
 * Wraps an enum member for display and exposes its integer value, which the base class re-parses
 * from the stored name on every read.
 */
using System;
namespace Daldevel.RemoteDesktopManager.Localizations
{
    public class EnumValue : EnumValueBase, IComparable
    {
        public EnumValue(Type enumType, string name, string text) : base(enumType, name, text){}

        public int Value
        {
            get { return Convert.ToInt32(ValueObject); }
        }

        public int CompareTo(object obj)
        {
            return 0;
        }
    }
}
