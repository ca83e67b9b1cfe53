/*
 * Reads the child elements of a play-list-item XML element into a ConnectionPlayListItem. Each
 * child's name is looked up in a shared static dictionary to find its property type, and that type
 * picks an enum, Guid or string reader. The dictionary is filled by a method that runs 112
 * entry-adding part methods in sequence. That method has to run before any reading, because the
 * reader only looks names up and never adds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>

    /// The static class for the connection loaders management

    /// </summary>

    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Maps an element name to the kind of value it holds, and is shared by every read. The
        /// indexer is used for lookup, so an element name with no entry throws KeyNotFoundException
        /// instead of reaching the default branch that logs and skips.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> DictionaryXmlReaderToConnectionType = new Dictionary<string, ConnectionLoaderPropertyType>();

        /// <summary>
        /// Expects the reader on the start tag of the item element. It consumes nodes until that
        /// element's end tag, with a default element name of ConnectionPlayListItem. When it
        /// returns, the reader sits on that end tag, so the caller must advance past it.
        /// </summary>
        private static void ReaderPlayListItemsReadXml(XmlReader reader, ConnectionPlayListItem conn, string sourceElementName = "ConnectionPlayListItem")
        {
            // An empty element such as <ConnectionPlayListItem/> produces no EndElement node.
            // Without this return, the loop would read past it into sibling or parent content.
            if (reader.IsEmptyElement)
            { return; }

            bool endElementReferenceFound = false;
            // Set when a child reader has already moved the reader to the next node, so the loop
            // skips its own Read(). Example: for
            // <ConnectionPlayListItem><Name>x</Name><Id>g</Id></ConnectionPlayListItem>, Read()
            // reaches Name and the string reader leaves the reader on Id. Id is then handled
            // without a Read, and the next stop is the outer EndElement, which ends the loop. If
            // Read() returns false at end of input, the loop stops quietly without finding the end
            // tag.
            bool advanced = false;
            while (!endElementReferenceFound && (advanced || reader.Read()))
            {
                // Cleared before each node, so text, whitespace or comment nodes fall through the
                // switch and the next pass calls Read().
                advanced = false;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (DictionaryXmlReaderToConnectionType[reader.Name])
                        {
                            // Each reader is expected to consume the element it is given and
                            // leave the reader on the node after it, which this loop handles next.
                            case ConnectionLoaderPropertyType.Enum:
                                ReadXmlElementEnum(conn, reader);
                                break;
                            case ConnectionLoaderPropertyType.Guid:
                                ReadXmlElementGuid(conn, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadXmlElementString(conn, reader);
                                break;
                            // Covers any mapped property type other than enum, Guid or string.
                            // Skip() consumes the whole element with all its children and leaves
                            // the reader on the following node, which matches the advanced flag
                            // set below.
                            default:
                                Managers.LogManager.LogDebug("Unknow data " + reader.Name);
                                reader.Skip();
                                break;
                        }
                        // Set on every branch, so each branch must move the reader off the
                        // element. If a branch did not, the same element would be dispatched again
                        // on every pass and the loop would never end.
                        advanced = true;
                        break;

                    case XmlNodeType.EndElement:
                        // Only the name is compared, so end tags of child elements with other
                        // names are passed over and reading continues.
                        if (reader.Name == sourceElementName)
                            endElementReferenceFound = true;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Fills the shared name-to-type dictionary by calling the part methods one after another.
        /// Its body does no clearing and no lookups of its own; everything happens inside the
        /// parts.
        /// </summary>
        private static void ResetDictionaryXmlReadertoConnectionLoaderProperty()
        {
            // The 112 parts run in sequence from 1 to 112. Any element name that none of them
            // registers will make the XML reader above throw when that element appears.
            AddDictionaryXmlReaderEntriesPart1();
            AddDictionaryXmlReaderEntriesPart2();
            AddDictionaryXmlReaderEntriesPart3();
            AddDictionaryXmlReaderEntriesPart4();
            AddDictionaryXmlReaderEntriesPart5();
            AddDictionaryXmlReaderEntriesPart6();
            AddDictionaryXmlReaderEntriesPart7();
            AddDictionaryXmlReaderEntriesPart8();
            AddDictionaryXmlReaderEntriesPart9();
            AddDictionaryXmlReaderEntriesPart10();
            AddDictionaryXmlReaderEntriesPart11();
            AddDictionaryXmlReaderEntriesPart12();
            AddDictionaryXmlReaderEntriesPart13();
            AddDictionaryXmlReaderEntriesPart14();
            AddDictionaryXmlReaderEntriesPart15();
            AddDictionaryXmlReaderEntriesPart16();
            AddDictionaryXmlReaderEntriesPart17();
            AddDictionaryXmlReaderEntriesPart18();
            AddDictionaryXmlReaderEntriesPart19();
            AddDictionaryXmlReaderEntriesPart20();
            AddDictionaryXmlReaderEntriesPart21();
            AddDictionaryXmlReaderEntriesPart22();
            AddDictionaryXmlReaderEntriesPart23();
            AddDictionaryXmlReaderEntriesPart24();
            AddDictionaryXmlReaderEntriesPart25();
            AddDictionaryXmlReaderEntriesPart26();
            AddDictionaryXmlReaderEntriesPart27();
            AddDictionaryXmlReaderEntriesPart28();
            AddDictionaryXmlReaderEntriesPart29();
            AddDictionaryXmlReaderEntriesPart30();
            AddDictionaryXmlReaderEntriesPart31();
            AddDictionaryXmlReaderEntriesPart32();
            AddDictionaryXmlReaderEntriesPart33();
            AddDictionaryXmlReaderEntriesPart34();
            AddDictionaryXmlReaderEntriesPart35();
            AddDictionaryXmlReaderEntriesPart36();
            AddDictionaryXmlReaderEntriesPart37();
            AddDictionaryXmlReaderEntriesPart38();
            AddDictionaryXmlReaderEntriesPart39();
            AddDictionaryXmlReaderEntriesPart40();
            AddDictionaryXmlReaderEntriesPart41();
            AddDictionaryXmlReaderEntriesPart42();
            AddDictionaryXmlReaderEntriesPart43();
            AddDictionaryXmlReaderEntriesPart44();
            AddDictionaryXmlReaderEntriesPart45();
            AddDictionaryXmlReaderEntriesPart46();
            AddDictionaryXmlReaderEntriesPart47();
            AddDictionaryXmlReaderEntriesPart48();
            AddDictionaryXmlReaderEntriesPart49();
            AddDictionaryXmlReaderEntriesPart50();
            AddDictionaryXmlReaderEntriesPart51();
            AddDictionaryXmlReaderEntriesPart52();
            AddDictionaryXmlReaderEntriesPart53();
            AddDictionaryXmlReaderEntriesPart54();
            AddDictionaryXmlReaderEntriesPart55();
            AddDictionaryXmlReaderEntriesPart56();
            AddDictionaryXmlReaderEntriesPart57();
            AddDictionaryXmlReaderEntriesPart58();
            AddDictionaryXmlReaderEntriesPart59();
            AddDictionaryXmlReaderEntriesPart60();
            AddDictionaryXmlReaderEntriesPart61();
            AddDictionaryXmlReaderEntriesPart62();
            AddDictionaryXmlReaderEntriesPart63();
            AddDictionaryXmlReaderEntriesPart64();
            AddDictionaryXmlReaderEntriesPart65();
            AddDictionaryXmlReaderEntriesPart66();
            AddDictionaryXmlReaderEntriesPart67();
            AddDictionaryXmlReaderEntriesPart68();
            AddDictionaryXmlReaderEntriesPart69();
            AddDictionaryXmlReaderEntriesPart70();
            AddDictionaryXmlReaderEntriesPart71();
            AddDictionaryXmlReaderEntriesPart72();
            AddDictionaryXmlReaderEntriesPart73();
            AddDictionaryXmlReaderEntriesPart74();
            AddDictionaryXmlReaderEntriesPart75();
            AddDictionaryXmlReaderEntriesPart76();
            AddDictionaryXmlReaderEntriesPart77();
            AddDictionaryXmlReaderEntriesPart78();
            AddDictionaryXmlReaderEntriesPart79();
            AddDictionaryXmlReaderEntriesPart80();
            AddDictionaryXmlReaderEntriesPart81();
            AddDictionaryXmlReaderEntriesPart82();
            AddDictionaryXmlReaderEntriesPart83();
            AddDictionaryXmlReaderEntriesPart84();
            AddDictionaryXmlReaderEntriesPart85();
            AddDictionaryXmlReaderEntriesPart86();
            AddDictionaryXmlReaderEntriesPart87();
            AddDictionaryXmlReaderEntriesPart88();
            AddDictionaryXmlReaderEntriesPart89();
            AddDictionaryXmlReaderEntriesPart90();
            AddDictionaryXmlReaderEntriesPart91();
            AddDictionaryXmlReaderEntriesPart92();
            AddDictionaryXmlReaderEntriesPart93();
            AddDictionaryXmlReaderEntriesPart94();
            AddDictionaryXmlReaderEntriesPart95();
            AddDictionaryXmlReaderEntriesPart96();
            AddDictionaryXmlReaderEntriesPart97();
            AddDictionaryXmlReaderEntriesPart98();
            AddDictionaryXmlReaderEntriesPart99();
            AddDictionaryXmlReaderEntriesPart100();
            AddDictionaryXmlReaderEntriesPart101();
            AddDictionaryXmlReaderEntriesPart102();
            AddDictionaryXmlReaderEntriesPart103();
            AddDictionaryXmlReaderEntriesPart104();
            AddDictionaryXmlReaderEntriesPart105();
            AddDictionaryXmlReaderEntriesPart106();
            AddDictionaryXmlReaderEntriesPart107();
            AddDictionaryXmlReaderEntriesPart108();
            AddDictionaryXmlReaderEntriesPart109();
            AddDictionaryXmlReaderEntriesPart110();
            AddDictionaryXmlReaderEntriesPart111();
            AddDictionaryXmlReaderEntriesPart112();
        }

    }
}
