using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;

namespace Client
{
    /// <summary>
    /// A value transformer to format a date/time.
    /// </summary>
    [Register("DateTimeValueTransformer")]
    public class DateTimeValueTransformer : NSValueTransformer
    {
        public DateTimeValueTransformer()
        {
        }

        public override NSObject TransformedValue(NSObject value)
        {
            // The text is parsed with the current culture; values that do not parse are returned
            // unchanged.
            if (!DateTime.TryParse(value.ToString(), out var valueConv))
            {
                return value;
            }

            // Formatted with the application's configured date-time format.
            var format = FormatManager.GetDateTimeFormat(false, false);
            return valueConv.ToString(format).ToNSString();
        }
    }
}
