using System;
using HandlebarsDotNet;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The helpers every dashboard and report template may use, registered on a fresh Handlebars
    /// environment (the name stands in this namespace so it wins over Handlebars.Net's delegate type).
    /// </summary>
    public static class HandlebarsHelper
    {
        /// <summary>Registers the block helper {{#eq a b}}...{{else}}...{{/eq}}, comparing the two values as text.</summary>
        public static void RegisterHelpers(IHandlebars handlebars)
        {
            handlebars.RegisterHelper("eq", (output, options, context, arguments) =>
            {
                if (arguments.Length >= 2 && string.Equals(arguments[0]?.ToString(), arguments[1]?.ToString(), StringComparison.Ordinal))
                    options.Template(output, context);
                else
                    options.Inverse(output, context);
            });
        }
    }
}
