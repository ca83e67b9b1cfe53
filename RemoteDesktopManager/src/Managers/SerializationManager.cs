/*
 * Converts objects to and from XML text, bytes, streams and files with XmlSerializer, keeping one
 * shared serializer per type. Each load rejects empty input first. When UseConnectionLoaderManager
 * is set, loads of Connection and Connection[] go to ConnectionLoaderManager instead. Otherwise
 * the text is stripped of a BOM and read through an XmlReader that ignores DTDs and skips
 * character checks, and any ISerializationEvents result gets AfterDeserialization. Saves call
 * BeforeSerialization and write with an empty namespace map. The batch loader wraps many fragments
 * into one ArrayOfConnection document, splitting lists above a million items into parallel chunks.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region Methods

    /// <summary>
    /// All state is static and shared by every caller and thread: the serializer cache and the
    /// connection-loader switch.
    /// </summary>
    public static class SerializationManager
    {
        /// <summary>
        /// IsEmptyXml and ExtractXmlHeader compare against this exact text; IsXml takes any declaration
        /// that starts as XmlDeclarationStart, as the writer's (with its encoding attribute) does.
        /// </summary>
        private const string XmlHeader = "<?xml version=\"1.0\"?>";
        private const string XmlDeclarationStart = "<?xml version=\"1.0\"";
        /// <summary>
        /// Same text as XmlHeader, 21 characters long; LoadObjectFromBytes uses twice that, 42
        /// bytes, as the largest array it decodes to test for emptiness.
        /// </summary>
        private static readonly string _emptyXml = XmlHeader;
        #region Properties

        private static bool _useConnectionLoaderManager;
        /// <summary>
        /// Process-wide switch: when true, string loads whose target type is Connection or
        /// Connection[] are answered by ConnectionLoaderManager through CheckDataConnection, not by
        /// XmlSerializer.
        /// </summary>
        public static bool UseConnectionLoaderManager
        {
            get { return _useConnectionLoaderManager; }
            set { _useConnectionLoaderManager = value; }
        }

        /// <summary>
        /// Keyed by Type and holding only serializers built without a namespace. A Hashtable allows
        /// reads alongside a single writer, so GetSerializer reads it unlocked and locks only to
        /// add.
        /// </summary>
        private static readonly Hashtable _xmlSerializers = new Hashtable();

        #endregion

        #region Static methods

        /// <summary>
        /// Transcodes the bytes from the named encoding into UTF-8, then rewrites the declaration.
        /// The Replace only matches the exact form version="1.0" encoding="NAME" with NAME spelled
        /// and cased as passed; any other declaration keeps its old encoding text. An unknown name
        /// makes Encoding.GetEncoding throw.
        /// </summary>
        public static string ConvertXmlEncodingToUTF8(string srcEncodingName, byte[] data)
        {
            byte[] result = Encoding.Convert(Encoding.GetEncoding(srcEncodingName), Encoding.UTF8, data);
            string temp = Encoding.UTF8.GetString(result);
            string match = string.Format("<?xml version=\"1.0\" encoding=\"{0}\"?>", srcEncodingName);
            string newVal = string.Format("<?xml version=\"1.0\" encoding=\"{0}\"?>", "UTF-8");

            return temp.Replace(match, newVal);
        }

        /// <summary>
        /// Null-tolerant so callers can pass "value as ISerializationEvents" directly; types
        /// without the interface are simply skipped.
        /// </summary>
        private static void HandleEventsAfterDeserialization(ISerializationEvents serializationEvents)
        {
            if (serializationEvents == null)
            {
                return;
            }

            serializationEvents.AfterDeserialization();
        }

        /// <summary>
        /// Same null-tolerant pattern as the after-deserialization hook; it runs before the
        /// serializer reads the object, so changes it makes are written out.
        /// </summary>
        private static void HandleEventsBeforeSerialization(ISerializationEvents serializationEvents)
        {
            if (serializationEvents == null)
            {
                return;
            }

            serializationEvents.BeforeSerialization();
        }

        
        /// <summary>
        /// Verifies whether xml content is empty or not
        /// </summary>
        /// <param name="str">string that contains an xml</param>
        /// <returns>True if the string is null,empty or contains an empty xml</returns>
        private static bool IsEmptyXml(string str)
        {
            if (string.IsNullOrEmpty(str))
                return true;

            // Anything longer than 500 characters counts as content without the Replace scan
            // below.
            if (str.Length > 500)
                return false;

            // Removes every copy of the bare declaration and trims. For example "<?xml
            // version=\"1.0\"?>\r\n" becomes "" and counts as empty, but a declaration carrying an
            // encoding attribute is not removed and counts as content.
            if (string.IsNullOrEmpty(str.Replace(XmlHeader, string.Empty).Trim()))
                return true;

            // Only adds a case-insensitive match of the bare declaration, such as "<?XML
            // VERSION=\"1.0\"?>".
            return string.Compare(str, _emptyXml, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static XmlSerializer GetSerializer(Type type, string nameSpace = null)
        {
            // A namespaced request builds a fresh serializer on every call and never enters the
            // cache.
            if (!string.IsNullOrEmpty(nameSpace))
            {
                return new XmlSerializer(type, nameSpace);
            }

            XmlSerializer ret = _xmlSerializers[type] as XmlSerializer;

            if (ret != null)
            {
                return ret;
            }

            // Re-checking under the lock stops two threads that both missed the cache from each
            // calling Add, which throws on a duplicate key.
            lock (_xmlSerializers)
            {
                ret = _xmlSerializers[type] as XmlSerializer;

                if (ret != null)
                {
                    return ret;
                }

                try
                {
                    // Built at run time: this build ships no pre-generated serializer assembly (the one the
                    // types name in XmlSerializerAssembly, which the plain constructor would only load).
                    ret = new XmlSerializer(type, Type.EmptyTypes);
                }
                catch (InvalidOperationException)
                {
                    // The exception is logged and rethrown unchanged. Nothing is cached, so the
                    // next call for this type tries to build it again.
                    BusinessManager.LogService.LogSilentError("Unable to create serializer for " + type.Name);
                    throw;
                }

                _xmlSerializers.Add(type, ret);
            }

            return ret;
        }

        public static bool IsEmptyXmlFile(string filename)
        {
            // A file that FileUtils.FileIsValid rejects is treated like empty XML.
            if (!FileUtils.FileIsValid(filename))
            {
                return true;
            }

            return IsEmptyXml(FileUtils.ReadAllText(filename));
        }

        public static bool IsXml(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }

            // Case-sensitive prefix test. Leading whitespace, a BOM or a single-quoted version
            // attribute all give false.
            return content.StartsWith(XmlDeclarationStart);
        }

        public static object LoadObjectFromBytes(byte[] data, Type type)
        {
            return LoadObjectFromBytes(data, type, false);
        }

        /// <summary>
        /// Unlike the string loaders, this path strips no BOM and never diverts to
        /// ConnectionLoaderManager. Deserialization errors propagate unwrapped.
        /// </summary>
        public static object LoadObjectFromBytes(byte[] data, Type type, bool createAnInstanceIfNotExists)
        {
            if (data.IsNullOrEmpty())
            {
                return createAnInstanceIfNotExists ? Activator.CreateInstance(type) : null;
            }

            // The serializer is fetched before the emptiness test, so a type that cannot be
            // serialized throws even for an empty declaration.
            XmlSerializer serializer = GetSerializer(type);

            // Only arrays of 42 bytes or fewer are decoded and tested, so a short declaration plus
            // whitespace returns null while longer input goes to the reader.
            if (data.Length <= _emptyXml.Length * 2 && IsEmptyXml(Encoding.UTF8.GetString(data)))
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream(data))
            {
                // DTDs are skipped instead of throwing, and CheckCharacters = false lets
                // characters that are invalid in XML through the reader.
                XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore, CheckCharacters = false });
                object ret = serializer.Deserialize(reader);

                // Runs only after a successful read, so a failed load never triggers the callback.
                HandleEventsAfterDeserialization(ret as ISerializationEvents);

                return ret;
            }
        }

        public static object LoadObjectFromFile(string fileName, Type type)
        {
            return LoadObjectFromFile(fileName, type, false);
        }

        public static object LoadObjectFromFile(string fileName, Type type, bool createAnInstanceIfNotExists)
        {
            if (!FileUtils.FileIsValid(fileName))
            {
                return createAnInstanceIfNotExists ? Activator.CreateInstance(type) : null;
            }

            // File loads share the string loader's empty check, connection diversion and exception
            // wrapping.
            return LoadObjectFromString(FileUtils.ReadAllText(fileName), type, createAnInstanceIfNotExists);
        }

        public static T LoadObjectFromFile<T>(string fileName, bool createAnInstanceIfNotExists) where T : new()
        {
            if (!FileUtils.FileIsValid(fileName))
            {
                return createAnInstanceIfNotExists ? (T)Activator.CreateInstance(typeof(T)) : default(T);
            }

            // Two arguments bind to the two-parameter LoadObjectFromString<T>, which has the
            // illegal-character retry.
            return LoadObjectFromString<T>(FileUtils.ReadAllText(fileName), createAnInstanceIfNotExists);
        }

        public static T LoadObjectFromFile<T>(string fileName, bool createAnInstanceIfNotExists, string encodingName) where T : new()
        {
            if (!FileUtils.FileIsValid(fileName))
            {
                return createAnInstanceIfNotExists ? (T)Activator.CreateInstance(typeof(T)) : default(T);
            }

            byte[] data = FileUtils.ReadAllBytes(fileName);
            // The whole file is read as bytes and re-encoded to UTF-8 first, so the serializer
            // sees UTF-8 text with a matching declaration.
            return LoadObjectFromString<T>(ConvertXmlEncodingToUTF8(encodingName, data), createAnInstanceIfNotExists);
        }

        public static object LoadObjectFromString(string str, Type type, bool createAnInstanceIfNotExists = false, string nameSpace = null)
        {
            // Here the empty check comes before the connection diversion; the generic loader does
            // these in the opposite order.
            if (IsEmptyXml(str))
            {
                return createAnInstanceIfNotExists ? Activator.CreateInstance(type) : null;
            }

            if (UseConnectionLoaderManager)
            {
                object ret;
                // A true result is final even when the loader produced null, so no XmlSerializer
                // fallback follows for Connection types.
                if (CheckDataConnection<object>(str, type, out ret))
                {
                    return ret;
                }
            }

            XmlSerializer serializer = GetSerializer(type, nameSpace);

            // After the BOM is stripped the text is re-encoded as UTF-8 bytes for the reader.
            str = RemoveBOM(str);

            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str)))
            {
                try
                {
                    XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore, CheckCharacters = false });

                    XmlReader r = reader;
                    var result = serializer.Deserialize(r);

                    HandleEventsAfterDeserialization(result as ISerializationEvents);

                    return result;
                }
                catch (Exception ex)
                {
                    // Any failure, including one thrown by AfterDeserialization, is wrapped with
                    // the BOM-stripped input attached. Unlike the generic loader, this path does
                    // no retry.
                    throw new XmlDeserializationException(ex.Message, ex, str);
                }
            }
        }

        /// <summary>LoadObjectFromString that never answers null: what can't be read gives a new T.</summary>
        public static T LoadObjectFromStringNotNull<T>(string str) where T : new() => LoadObjectFromString<T>(str, true) ?? new T();

        /// <summary>
        /// With resolveSensitive, a loaded entry gets its sensitive values from the current data source
        /// when that data source keeps them apart.
        /// </summary>
        public static T LoadObjectFromString<T>(string str, bool createAnInstanceIfNotExists = false, bool resolveSensitive = false) where T : new()
        {
            // Two arguments bind to the two-parameter overload, not back to this one.
            var value = LoadObjectFromString<T>(str, createAnInstanceIfNotExists);
            // Sensitive values are resolved only when all three hold: the result is a Connection,
            // a DataSource exists, and it reports MustResolveSensitiveProperties.
            if (resolveSensitive && value is Connection connection && ConnectionManager.DataSource?.MustResolveSensitiveProperties == true)
            {
                ConnectionManager.DataSource.ResolveSensitives(connection);
            }

            return value;
        }

        /// <summary>
        ///      <para>
        ///          Deserializes an object.
        ///      </para>
        ///      <para>
        ///          A null reference is returned if the string is null or empty.
        ///      </para>
        /// </summary>
        /// <param name="str">
        ///     A <see cref="string"/> containing the object to deserialize.
        /// </param>
        /// <param name="createAnInstanceIfNotExists">
        ///      If set to <c>true</c> an instance of the type is created if the string is null or empty.
        /// </param>
        /// <typeparam name="T">
        ///     A serializable type.
        /// </typeparam>
        /// <returns>
        ///     A deserialized value.
        /// </returns>
        public static T LoadObjectFromString<T>(string str, bool createAnInstanceIfNotExists) where T : new()
        {
            // The diversion runs before the empty check, so with the switch on, even null or empty
            // text for Connection goes to ConnectionLoaderManager.
            if (UseConnectionLoaderManager)
            {
                Type type = typeof(T);
                T databaseConnection;
                if (CheckDataConnection<T>(str, type, out databaseConnection))
                {
                    return databaseConnection;
                }
            }

            if (IsEmptyXml(str))
            {
                return createAnInstanceIfNotExists ? (T)Activator.CreateInstance(typeof(T)) : default(T);
            }

            XmlSerializer serializer = GetSerializer(typeof(T));

            str = RemoveBOM(str);

            // These rewrites apply only when the text begins directly with the root tag, with no
            // declaration or leading whitespace before it.
            if (str.StartsWith("<Connection xmlns:xsi="))
            {
                str = str.Replace("<Connection xmlns:xsi=", "<Connection>");
            }

            if (str.StartsWith("<Session xmlns:xsi="))
            {
                str = str.Replace("<Session xmlns:xsi=", "<Session>");
            }

            if (str.StartsWith("<Credentials xmlns:xsi="))
            {
                str = str.Replace("<Credentials xmlns:xsi=", "<Credentials>");
            }

            // Allows one retry. The first failure of any kind, including one from
            // AfterDeserialization, strips illegal XML characters and tries again; the second
            // failure is rethrown as is.
            bool allowRetry = true;

            while (true)
            {
                try
                {
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str)))
                    {
                        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore, CheckCharacters = false });

                        XmlReader r = reader;

                        T result = (T)serializer.Deserialize(r);
                        
                        HandleEventsAfterDeserialization(result as ISerializationEvents);

                        return result;
                    }
                }
                catch
                {
                    if (allowRetry)
                    {
                        allowRetry = false;
                        str = RemoveIllegalXmlCharacters(str);
                        continue;
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Joins many single-object XML strings into one array document and deserializes it in one
        /// pass. On any failure it reports sucess = false and returns null. A null list returns
        /// null with sucess still true.
        /// </summary>
        public static T[] LoadObjectFromString<T>(IEnumerable<string> dataList, out bool sucess, bool createAnInstanceIfNotExists = true) where T : new()
        {
            sucess = true;
            if (dataList == null)
            {
                return null;
            }

            // Materialized once so Count and the loops below do not re-run a lazy source.
            dataList = dataList.ToList();

            // Example: 2,500,000 items make three chunks indexed 0, 1 and 2, holding 1,000,000,
            // 1,000,000 and 500,000 items. Each chunk fits under the limit, so its recursive call
            // takes the single-document path.
            if (dataList.Count() > 1000000)
            {
                using (DebugStopwatch stopwatch = DebugStopwatchManager.Create("LoadObjectFromString", true, ProfilerLevel.Debug))
                {
                    using (DebugStopwatch prepareWatch = DebugStopwatchManager.Create("Prepare", stopwatch, false, false, ProfilerLevel.Debug))
                    {
                        using (DebugStopwatch deserializeWatch = DebugStopwatchManager.Create("Deserialize", stopwatch, false, false, ProfilerLevel.Debug))
                        {
                            using (DebugStopwatch retrieveWatch = DebugStopwatchManager.Create("RetrieveData", stopwatch, false, false, ProfilerLevel.Debug))
                            {
                                prepareWatch.Run(false);
                                var batchList = dataList.Chunk(1000000).Select((batch, index) => new { item = batch, index }).ToList();

                                prepareWatch.Pause();
                                T[][] tasksResult = new T[batchList.Count][];

                                deserializeWatch.Run(false);
                                deserializeWatch.Count = tasksResult.Length;
                                ParallelLoopResult loopResult = Parallel.ForEach(batchList, b =>
                                {
                                    bool subSucess;
                               
                                    // The recursive call uses the default
                                    // createAnInstanceIfNotExists = true, not this caller's value.
                                    T[] result = LoadObjectFromString<T>(b.item, out subSucess);
                                    if (subSucess)
                                    {
                                        lock (tasksResult)
                                        {
                                            tasksResult[b.index] = result;
                                        }
                                    }
                                });

                                deserializeWatch.Pause();

                                retrieveWatch.Run(false);
                                try
                                {
                                    // A chunk that failed leaves its slot null, which fails the
                                    // whole call.
                                    if (tasksResult.Any(t => t == null))
                                    {
                                        sucess = false;
                                        return null;
                                    }

                                    // Flattening by slot index keeps the output in input order.
                                    return tasksResult.SelectMany(t => t).ToArray();
                                }
                                finally
                                {
                                    retrieveWatch.Pause();
                                }
                            }
                        }
                    }
                }
            }

            try
            {
                StringBuilder fileBuilder = new StringBuilder();
                // The wrapper root is always ArrayOfConnection, whatever T is. XmlSerializer's
                // default root name for an array is "ArrayOf" plus the element name.
                string elementName = typeof(Connection).Name;

                fileBuilder.Append(XmlHeader);
                fileBuilder.Append("<ArrayOf");
                fileBuilder.Append(elementName);
                fileBuilder.Append(">");

                foreach (var data in dataList)
                {
                    // Null or empty entries are skipped, so they add no array elements.
                    if (string.IsNullOrEmpty(data))
                    {
                        continue;
                    }

                    // Only the exact bare declaration is removed from each entry. A declaration
                    // with an encoding attribute stays in place.
                    string xml = ExtractXmlHeader(data);

                    xml = ExtractXmlValue(xml, elementName);

                    fileBuilder.Append(xml);
                }

                fileBuilder.Append("</ArrayOf");
                fileBuilder.Append(elementName);
                fileBuilder.Append(">");

                // Goes through the non-generic loader, so with the switch on and T being
                // Connection, ConnectionLoaderManager.LoadConnections reads the built document.
                T[] ret = (T[])LoadObjectFromString(fileBuilder.ToString(), typeof(T[]), createAnInstanceIfNotExists);
                return ret;
            }
            catch (Exception ex)
            {
                // Every failure, including the wrapped XmlDeserializationException, is logged at
                // debug level and reported only through sucess.
                BusinessManager.LogService.LogDebug(ex);
                sucess = false;
                return null;
            }
        }

        /// <summary>
        /// Removes the BOM at the beginning if it's present
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveBOM(string str)
        {
            return StringUtils.RemoveBOM(str);
        }

        public static string RemoveIllegalXmlCharacters(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            int size = str.Length;
            var result = new StringBuilder(size);

            for (int i = 0; i < size; i++)
            {
                if (XmlConvert.IsXmlChar(str[i]))
                {
                    result.Append(str[i]);
                }
                else if ((i + 1) < size)
                {
                    if (XmlConvert.IsXmlSurrogatePair(str[i + 1], str[i]))
                    {
                        result.Append(str[i]);
                        result.Append(str[i + 1]);
                        i++;
                    }
                }
            }

            // Removes every control character from \x01 to \x1F except tab \x09, line feed \x0A
            // and carriage return \x0D.
            new[] { "\x01", "\x02", "\x03", "\x04", "\x05", "\x06", "\x07", "\x08", "\x0B", "\x0C", "\x0E", "\x0F", "\x10", "\x11", "\x12",
                        "\x13", "\x14", "\x15", "\x16", "\x17", "\x18", "\x19", "\x1A", "\x1B", "\x1C", "\x1D", "\x1E", "\x1F" }.
                        ForEach(c => result.Replace(c, string.Empty));

            return result.ToString();
        }

        public static byte[] SaveObjectToBytes(object value)
        {
            if (value == null)
            {
                // A null value gives an empty array, which LoadObjectFromBytes treats as empty
                // input.
                return new byte[0];
            }

            XmlSerializer serializer = GetSerializer(value.GetType());

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer adding its
            // default xsi and xsd declarations to the root.
            ns.Add(string.Empty, string.Empty);

            using (MemoryStream stream = new MemoryStream())
            {
                HandleEventsBeforeSerialization(value as ISerializationEvents);

                serializer.Serialize(stream, value, ns);

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes nothing when the value is null, the file name is empty, or serialization gives no
        /// text.
        /// </summary>
        public static void SaveObjectToFile(string fileName, object value)
        {
            if (value == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            string content = SaveObjectToString(value);

            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            // The file's folder (a data source's own, for its favourites and recent entries) is made when first written.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));

            // Makes up to three attempts (i = 2, 1, 0). An IOException waits one second and
            // retries, and on the last attempt it is rethrown after the wait. A write that
            // FileIsValid rejects is tried again at once, and after three such writes the method
            // returns silently.
            for (int i = 2; i >= 0; i--)
            {
                try
                {
                    // Encoding.UTF8 writes a BOM first; the string loaders strip a leading BOM
                    // before parsing.
                    File.WriteAllText(fileName, content, Encoding.UTF8);

                    if (FileUtils.FileIsValid(fileName))
                    {
                        break;
                    }
                }
                catch (IOException)
                {
                    Thread.Sleep(1000);

                    if (i == 0)
                    {
                        throw;
                    }
                }
            }
        }

        public static Stream SaveObjectToStream(object value)
        {
            if (value == null)
            {
                // Returns null for a null value, where SaveObjectToBytes gives an empty array.
                return null;
            }

            XmlSerializer serializer = GetSerializer(value.GetType());

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            var ms = new MemoryStream();

            HandleEventsBeforeSerialization(value as ISerializationEvents);

            serializer.Serialize(ms, value, ns);

            // Rewound so the caller reads from the start. The caller owns the returned
            // MemoryStream and must dispose it.
            ms.Position = 0;
            return ms;
        }

        public static string SaveObjectToString(object value)
        {

            if (value == null)
            {
                return null;
            }

            XmlSerializer serializer = GetSerializer(value.GetType());

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            using (MemoryStream stream = new MemoryStream())
            {
                HandleEventsBeforeSerialization(value as ISerializationEvents);

                serializer.Serialize(stream, value, ns);

                // Decodes the serializer's UTF-8 bytes and drops any BOM, so the text begins with
                // the writer's declaration.
                return RemoveBOM(Encoding.UTF8.GetString(stream.ToArray()));
            }
        }

        /// <summary>
        /// Handles only Connection and Connection[]. For those it returns true even when the loader
        /// yields null, so callers return that null instead of using XmlSerializer. For every other
        /// type it returns false.
        /// </summary>
        private static bool CheckDataConnection<T>(string str, Type type, out T databaseConnection) where T : new()
        {
            if (type == typeof(Connection))
            {
                var connection = ConnectionLoaderManager.LoadConnection(str);

                if (connection == null)
                {
                    databaseConnection = default(T);
                }
                else
                {
                    // The cast goes through object because the compiler cannot convert Connection
                    // to an unconstrained T directly.
                    databaseConnection = (T)(object)connection;

                }


                return true;
            }

            if (type == typeof(Connection[]))
            {
                var connections = ConnectionLoaderManager.LoadConnections(str);
                if (connections == null)
                {
                    databaseConnection = default(T);
                }
                else
                {
                    databaseConnection = (T)(object)connections;
                }

                return true;
            }

            databaseConnection = default(T);
            return false;
        }


        private static string ExtractXmlValue(string xml, string elementName)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return xml;
            }

            xml = xml.Trim();

            string startElement = string.Format("<{0}>", elementName);

            // The start tag must match exactly after trimming, with no attributes; otherwise the
            // text is returned whole.
            if (!xml.StartsWith(startElement))
            {
                return xml;
            }

            xml = xml.Substring(startElement.Length, xml.Length - startElement.Length);

            string endElement = string.Format("</{0}>", elementName);

            if (!xml.EndsWith(endElement))
            {
                // Without the matching end tag the text is returned with only the start tag
                // removed.
                return xml;
            }

            // The end tag is one character ('/') longer than the start tag. For
            // "<Name>A</Name></Connection>", removing the last 13 characters leaves
            // "<Name>A</Name>".
            xml = xml.Substring(0, xml.Length - startElement.Length - 1);

            return xml.Trim();
        }

        private static string ExtractXmlHeader(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return xml;
            }

            xml = xml.TrimStart();

            if (!xml.StartsWith(XmlHeader))
            {
                return xml;
            }

            // Cuts after the first "?>" and trims. For example "  <?xml
            // version=\"1.0\"?>\n<Connection>" becomes "<Connection>".
            return xml.Substring(xml.IndexOf("?>", StringComparison.Ordinal) + 2).Trim();
        }

        #endregion
    }

    #endregion
}
