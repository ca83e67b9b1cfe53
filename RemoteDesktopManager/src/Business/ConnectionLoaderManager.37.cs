
/*
 * Fills three static collections through Add calls, each pairing a ConnectionPropertyName member
 * with a ConnectionLoaderPropertyType member (String, Bool, Int, Enum or Complex). InitializeNames
 * fills c4fe04990a4976059ae625e6dbd8527c6 with the largest set, InitializeTypes fills
 * caf35a38f958b2300e49a098e7e2ea80b, and InitializeOptimized fills
 * c26e40d48a43df534d85c6f217d15c841. Each method writes only its own field, so the three do not
 * depend on one another and their relative order does not change what any of them adds. Several
 * names are added to more than one collection, and wherever that happens the type they carry is
 * the same.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {

        /// <summary>
        /// Makes 93 Add calls in a straight run, with no branches and no input, so the pairs added
        /// are fixed by the code alone. A second call repeats every Add with keys already present,
        /// and what then happens depends on the collection type of
        /// c4fe04990a4976059ae625e6dbd8527c6.
        /// </summary>
        private static void InitializeNames()
        {
            // Up to the MACHINE entry the calls follow the alphabetical order of the property
            // names; the order only helps a reader find an entry, since each call is independent
            // of the others.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.APPLICATION, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.APPLICATION_PARAMETERS, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.APPLICATION_START_OUTSIDE_OF_DALDEVEL, ConnectionLoaderPropertyType.Bool);
            // AUTHENTICATION_LEVEL is the first Enum pairing. Enum is also given to
            // CLIENT_MACHINE, DNS_OVER_HTTPS_MODE, EXECUTABLE, MACHINE, HOST, TOKEN_EXPIRATION and
            // others, so anything keyed on the Enum type reaches all of them.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.AUTHENTICATION_LEVEL, ConnectionLoaderPropertyType.Enum);
            // CADENCE_CLIENT_SOFTWARE is added again with String in InitializeOptimized; changing
            // its type here without changing it there would leave the two collections disagreeing.
            // INHERIT_CADENCE_CLIENT_SOFTWARE in InitializeTypes is a separate key.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.CADENCE_CLIENT_SOFTWARE, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.CADENCE_PROCESS_COMMANDLINE, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.CLIENT_MACHINE, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.DATABASE, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.DATABASE_ACCOUNT_CONNECTION, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.DESCRIPTION, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.DISABLE_TCPIP_QUERIES, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.DNS_OVER_HTTPS_MODE, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.DNS_OVER_HTTPS_URL, ConnectionLoaderPropertyType.Int);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.DOMAIN, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.EMBEDDED, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ENABLE_DNS_OVER_HTTPS, ConnectionLoaderPropertyType.Int);
            // ENABLE_SPICE_AUDIO is the one name added by all three methods, with Bool every time,
            // so a type change must be made in three places.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ENABLE_SPICE_AUDIO, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ENABLE_SPICE_CLIPBOARD, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ENABLE_SPICE_GLZ, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ENABLE_SPICE_USB, ConnectionLoaderPropertyType.Bool);
            // ENCRYPTION_METHOD is the only name paired with Complex in any of the three methods.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ENCRYPTION_METHOD, ConnectionLoaderPropertyType.Complex);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ENTRY_SOURCE, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.EXECUTABLE, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.EXECUTABLE_PARAMETERS, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.FONT, ConnectionLoaderPropertyType.Int);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.FORCE_DETECTION, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.FORCE_HTTP, ConnectionLoaderPropertyType.Bool);
            // FORCE_PAM is also added with Bool in InitializeTypes.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.FORCE_PAM, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.FORCE_PASSWORD_PROMPT, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.FORCE_SMART_CARD, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.GENERIC_PROTOCOL, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.GIT_BRANCH_NAME, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.GUVCVIEW_STEREO_FULL_HIGH, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ICMP_PING_PACKET_COUNT, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ICMP_PING_PACKET_SIZE, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ICMP_PING_PACKET_TIMING, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.ICMP_PING_VIA, ConnectionLoaderPropertyType.Bool);
            // Among the INHERIT_ names in this method, INHERIT_CREDENTIALS and
            // INHERIT_FORMS_AUTHENTICATION take String while INHERIT_DNS_OVER_HTTPS and
            // INHERIT_EXECUTABLE take Bool, so the prefix alone does not fix the type.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.INHERIT_CREDENTIALS, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.INHERIT_DNS_OVER_HTTPS, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.INHERIT_EXECUTABLE, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.INHERIT_FORMS_AUTHENTICATION, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.JOYTOKEY_CONFIG_PATH, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.JOYTOKEY_KEY_NAME, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.LAST_TIME_CONNECTED, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_ACTION, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_CONDITION_USER_STRING, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_FAILURE_MESSAGE, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.OPEN_NEW_TAB, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.OPEN_URL_IN_EXTERNAL_BROWSER, ConnectionLoaderPropertyType.Enum);
            // PASSWORD here is a different key from SERVER_PASSWORD and PROXY_PASSWORD, and each
            // carries its own pairing: Bool here and for PROXY_PASSWORD, String for
            // SERVER_PASSWORD in InitializeOptimized.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PASSWORD, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PING_DURATION, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PING_METHOD, ConnectionLoaderPropertyType.Bool);
            // From here the alphabetical order stops (MACHINE follows PING_METHOD), so a new entry
            // cannot be placed by looking for its alphabetical neighbour; search the whole method
            // for a name before adding it.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.MACHINE, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PATH_NOTES, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.POWER_SHELL_ACTIVATE_WINDOW, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.KEEP_FOLDERS_ALIVE, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.POWER_SHELL_COMMAND, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATON_TIME_OUT, ConnectionLoaderPropertyType.Int);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PORT, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PRIVATE_KEY, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PORT_CHECK_PING_METHOD, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PROXY_PASSWORD, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PRIVATE_KEY_PASS_PHRASE, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PRIVATE_KEY_PATH, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_LOOP_ACTION, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_SUCCESS_ACTION, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.HOST, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_SUCCESS_MESSAGE, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_USER_MESSAGE_BALLON_BODY, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PROXY_ADDRESS, ConnectionLoaderPropertyType.Int);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PROXY_PORT, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_USER_MESSAGE_BALLON_HEADER, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_USER_MESSAGE_ICON, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_USER_MESSAGE_NOTIFICATION_CENTER_BODY, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_CONDITION_LOOP_DELAY, ConnectionLoaderPropertyType.Int);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.NOTIFICATION_USER_MESSAGE_NOTIFICATION_CENTER_TITLE, ConnectionLoaderPropertyType.String);
            // PUTTY_SESSION is added with String in all three methods, the same as
            // ENABLE_SPICE_AUDIO is with Bool, so both need matching edits across the file.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PUTTY_SESSION, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.PUTTY_SSHKEY_PATH, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.REC_NET_MAINTAIN_ASPECT_RATIO, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.RECORDING_ADJUST_SIZE, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.RECORDING_ALWAYS_RECORD, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.RECORDING_TIME, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.RESOURCE_ID, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.SHOW_IN_MORE_INFO_PAGE, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.TOKEN_EXPIRATION, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.USE_CREDSSP, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.USE_EMBEDDED, ConnectionLoaderPropertyType.Bool);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.USE_ENHANCE_MODE, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.USE_SSL, ConnectionLoaderPropertyType.Bool);
            // The four XWFL entries close the list with three types: String for DOMAIN and GROUP,
            // Enum for MODE and Int for PORT. XWFL_DOMAIN is also added with String in
            // InitializeTypes.
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.XWFL_DOMAIN, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.XWFL_GROUP, ConnectionLoaderPropertyType.String);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.XWFL_MODE, ConnectionLoaderPropertyType.Enum);
            c4fe04990a4976059ae625e6dbd8527c6.Add(ConnectionPropertyName.XWFL_PORT, ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Makes 13 fixed Add calls into caf35a38f958b2300e49a098e7e2ea80b. Four of its keys
        /// (ENABLE_SPICE_AUDIO, FORCE_PAM, PUTTY_SESSION, XWFL_DOMAIN) are also added by
        /// InitializeNames with the same type, so this collection overlaps that one rather than
        /// extending it.
        /// </summary>
        private static void InitializeTypes()
        {
            // ACCESS_GROUP and ACCESS_WRITE are added only here and not by either of the other two
            // methods.
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.ACCESS_GROUP, ConnectionLoaderPropertyType.Bool);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.ACCESS_WRITE, ConnectionLoaderPropertyType.Bool);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.DEFAULT_CONNECTION_ACCOUNT_NAME, ConnectionLoaderPropertyType.String);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.ENABLE_SPICE_AUDIO, ConnectionLoaderPropertyType.Bool);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.FORCE_PAM, ConnectionLoaderPropertyType.Bool);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.PUTTY_SESSION, ConnectionLoaderPropertyType.String);
            // GLOBAL_DELEGATE_TOKEN_EXPIRATION is a key of its own, distinct from
            // TOKEN_EXPIRATION, which InitializeNames pairs with Enum; this one takes Bool.
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.GLOBAL_DELEGATE_TOKEN_EXPIRATION, ConnectionLoaderPropertyType.Bool);
            // All four INHERIT_ entries in this method take Bool, like INHERIT_INITIAL_FOLDER in
            // InitializeOptimized.
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.INHERIT_CADENCE_CLIENT_SOFTWARE, ConnectionLoaderPropertyType.Bool);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.INHERIT_CADENCE_PROCESS_COMMANDLINE, ConnectionLoaderPropertyType.Bool);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.INHERIT_DISABLE_TCPIP_QUERIES, ConnectionLoaderPropertyType.Bool);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.INHERIT_ENABLE_SPICE_AUDIO, ConnectionLoaderPropertyType.Bool);
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.XWFL_DOMAIN, ConnectionLoaderPropertyType.String);
            // VDI_EXECUTABLE is the only Int pairing in this method; EXECUTABLE, a different key,
            // is paired with Enum in InitializeNames.
            caf35a38f958b2300e49a098e7e2ea80b.Add(ConnectionPropertyName.VDI_EXECUTABLE, ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Makes 7 fixed Add calls into c26e40d48a43df534d85c6f217d15c841: five String pairings and
        /// two Bool. ENABLE_SPICE_AUDIO, CADENCE_CLIENT_SOFTWARE and PUTTY_SESSION repeat pairings
        /// from InitializeNames with the same type; the other four keys are added nowhere else in
        /// the file.
        /// </summary>
        private static void InitializeOptimized()
        {
            // INHERIT_INITIAL_FOLDER appears only in this collection, as a Bool.
            c26e40d48a43df534d85c6f217d15c841.Add(ConnectionPropertyName.INHERIT_INITIAL_FOLDER, ConnectionLoaderPropertyType.Bool);
            c26e40d48a43df534d85c6f217d15c841.Add(ConnectionPropertyName.ENABLE_SPICE_AUDIO, ConnectionLoaderPropertyType.Bool);
            c26e40d48a43df534d85c6f217d15c841.Add(ConnectionPropertyName.CADENCE_CLIENT_SOFTWARE, ConnectionLoaderPropertyType.String);
            // SERVER_PASSWORD and SERVER_USERNAME are each added only here, both with String.
            c26e40d48a43df534d85c6f217d15c841.Add(ConnectionPropertyName.SERVER_PASSWORD, ConnectionLoaderPropertyType.String);
            c26e40d48a43df534d85c6f217d15c841.Add(ConnectionPropertyName.PUTTY_SESSION, ConnectionLoaderPropertyType.String);
            c26e40d48a43df534d85c6f217d15c841.Add(ConnectionPropertyName.SERVER_USERNAME, ConnectionLoaderPropertyType.String);
            // REPLAY_CONDUCTOR_MASTER_CONNECTION_USERNAME is the last pairing added by any of the
            // three methods and is found only in this collection.
            c26e40d48a43df534d85c6f217d15c841.Add(ConnectionPropertyName.REPLAY_CONDUCTOR_MASTER_CONNECTION_USERNAME, ConnectionLoaderPropertyType.String);
        }
    }

}
