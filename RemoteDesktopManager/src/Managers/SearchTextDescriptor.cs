/*
 * Base for text-based search criteria. IsIncluded asks the subclass's GetText for a connection's
 * text and tests it against the search item's value with the chosen operator. The base GetText
 * returns null, so a plain instance can match only through the password-list path. Credential
 * entries that hold a password list may also match on any item's name or description. FilterResult
 * performs the comparison for both paths, resolving variables in the text first and applying the
 * comparison rule from SearchDescriptor.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Linq;
using System;
using Daldevel.RemoteDesktopManager.Services;
    using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers;

public class SearchTextDescriptor : SearchDescriptor
{
    public static bool IsIncludedPasswordListItem(SearchItemData data, Connection connection)
    {
        // A null item, connection or password list gives false.
        if (data is null || connection?.Credentials.PasswordList is null)
        {
            return false;
        }

        string value = data.Value;
        if (value is null)
        {
            return false;
        }

        foreach (var item in connection.Credentials.PasswordList)
        {
            if (item is null)
            {
                continue;
            }

            //try to find in name of the password list item
            if (!string.IsNullOrEmpty(item.Name) 
                && FilterResult(data, item.Name, value, connection))
            {
                // The first name or description that passes ends the scan; with the DoesntContains
                // operator, one item lacking the value is enough to return true even if another
                // contains it.
                return true;
            }
            
            //try to find in description of the password list item
            if (!string.IsNullOrEmpty(item.Description)
                && FilterResult(data, item.Description, value, connection))
            {
                return true;
            }
        }

        // Reached when the list is empty or no non-empty name or description passed the filter.
        return false;
    }

    public override bool IsIncluded(SearchItemData data, Connection connection)
    {
        if (data is null || connection is null)
        {
            return false;
        }

        // The password-list path applies only to credential entries of password-list type searched
        // by Credentials; if it finds nothing, the normal text comparison below still runs.
        if (connection.ConnectionType == ConnectionType.CredentialEntry &&
            connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList &&
            data.SearchItemType == SearchItemType.Credentials &&
            IsIncludedPasswordListItem(data, connection))
        {
            return true;
        }

        // Subclasses supply the text through this virtual call; a null result means no match.
        string connectionText = GetText(connection);
        string filterText = data.Value;

        if (filterText is null || connectionText is null)
        {
            return false;
        }

        if (data.SearchItemType == SearchItemType.Identifier)
        {
            // Identifier search should be insensitive to punctuation
            // (so `1234` will match `1234-0000-6789/9875-7988`, etc.)
            string filterTextSansPunctuation =
                new string(filterText.Where(c => !char.IsPunctuation(c)).ToArray());
            string connectionTextSansPunctuation =
                new string(connectionText.Where(c => !char.IsPunctuation(c)).ToArray());

            // A filter made only of punctuation becomes empty, and with Contains an empty filter
            // matches any text, since IndexOf returns 0.
            return FilterResult(data, connectionTextSansPunctuation, filterTextSansPunctuation, connection);
        }

        return FilterResult(data, connectionText, filterText, connection);
    }

    protected virtual string GetText(Connection connection)
    {
        return null;
    }

    private static bool FilterResult(SearchItemData data, string text, string filter, Connection connection)
    {
        //get comparison rule
        StringComparison stringComparision = SearchDescriptor.GetStringComparison(data);

        //resolve variables in plain text
        text = SearchDescriptor.ResolveVariables(text, connection);

        // Variables are resolved in the connection text only, never in the filter, so a variable
        // written in the filter is matched literally.
        switch (data.ExpressionOption)
        {
            case SearchItemText.Contains:
                // Contains and DoesntContains are exact opposites under the same comparison rule.
                return text.IndexOf(filter, stringComparision) > -1;
            case SearchItemText.Starts:
                // For example, under an ignore-case rule "SRV-01" starts with "srv", but under an
                // ordinal rule it does not.
                return text.StartsWith(filter, stringComparision);
            case SearchItemText.Ends:
                return text.EndsWith(filter, stringComparision);
            case SearchItemText.DoesntContains:
                return text.IndexOf(filter, stringComparision) == -1;
            case SearchItemText.RegularExpression:
                // The regex is built from the raw filter with no options, so the comparison rule
                // does not apply. An invalid pattern matches nothing.
                try
                {
                    var regex = new Regex(filter);
                    return regex.IsMatch(text);
                }
                catch (ArgumentException)
                {
                    return false;
                }
            // Any operator value not named above ends up in this equality test.
            default:
                // Two blank strings count as equal even when their whitespace differs. Otherwise
                // the check follows the comparison rule set.
                if (string.IsNullOrWhiteSpace(text) && string.IsNullOrWhiteSpace(filter))
                {
                    return true;
                }
                return string.Equals(text, filter, stringComparision);
        }
    }
}
