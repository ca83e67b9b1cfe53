/*
 * Holds four Duo settings packed as one pipe-separated string. One constructor splits such a
 * string and ToString joins the fields back, so the two round-trip when all four parts are
 * non-blank.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public struct DuoData
    {
        public DuoData(string fullData)
        {
            // Splitting into at most four parts lets the last field, Username, keep any further
            // pipes: "a|b|c|d|e" gives Username "d|e". A null string becomes an empty array and so
            // falls into the all-empty case.
            string[] splittedData = fullData?.Split(new char[] { '|' }, 4) ?? Array.Empty<string>();

            if (splittedData.Length != 4)
            {
                IntegrationKey = string.Empty;
                SecretKey = string.Empty;
                ApiHostname = string.Empty;
                Username = string.Empty;
                return;
            }

            IntegrationKey = splittedData[0];
            SecretKey = splittedData[1];
            ApiHostname = splittedData[2];
            Username = splittedData[3];
        }

        public DuoData(string integrationKey, string secretKey, string apiHostname, string username)
        {
            IntegrationKey = integrationKey;
            SecretKey = secretKey;
            ApiHostname = apiHostname;
            Username = username;
        }

        public override string ToString()
        {
            // A single blank field makes the whole value empty, so partial data is never written
            // out as a pipe string.
            if (string.IsNullOrWhiteSpace(IntegrationKey) || string.IsNullOrWhiteSpace(SecretKey) ||
                string.IsNullOrWhiteSpace(ApiHostname) || string.IsNullOrWhiteSpace(Username))
            {
                return string.Empty;
            }

            return $"{IntegrationKey}|{SecretKey}|{ApiHostname}|{Username}";
        }

        public string ApiHostname;
        public string IntegrationKey;
        public string SecretKey;
        public string Username;
    }
}
