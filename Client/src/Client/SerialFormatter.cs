/*
 * Removes dashes from a serial, puts one back after each fifth character except the twenty-fifth,
 * and uppercases the result.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Client;

public static class SerialFormatter
{
    public static string FormatSerial(string original)
    {
        int total = 25;
        int sectionLen = 5;
        string inProgress = original.Replace("-", string.Empty);
        string newSerial = string.Empty;

        for (int i = 0; i < inProgress.Length; i++)
        {
            newSerial += inProgress[i];
            // For example, "abcdefghij" becomes "ABCDE-FGHIJ-", while a 25-character key ends
            // without a dash.
            if (i != 0 && i != total - 1 && (i + 1) % sectionLen == 0)
            {
                newSerial += "-";
            }
        }

        return newSerial.ToUpper();
    }
}
