/*
 * Pairs an enum member name with display text and falls back to the name when the text is null or
 * empty; ToString returns the text, so bound lists show it.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Localizations
{
    public abstract class EnumValueBase
    {
        protected EnumValueBase(Type enumType, string name, string text)
        {
            Name = name;
            EnumType = enumType;
            Text = text;

            if (string.IsNullOrEmpty(Text))
            {
                Text = name;
            }
        }

        public string Name { get; private set; }
        public string Text { get; set; }
        public object ValueObject
        {
            // Enum.Parse runs on each access and throws when Name is not a member of EnumType.
            get { return Enum.Parse(EnumType, Name); }
        }

        protected Type EnumType { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
