/*
 * Maps a port-forward setting between typed fields and the generic embedded-entry form with keyed
 * properties. The reading constructor takes the first value of each known key, and ToEmbeddedEntry
 * writes the five fields back under the same keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Entities.Entries.Property
{
    public class PropPortForward
    {
        public PropPortForward()
        {
            // Fixed entry definition key. The reading constructor keeps it and does not copy any
            // key from the source entry.
            EntryDefinitionKey = "!PortForward";
        }

        /// <summary>
        /// Reads known property keys into fields. Unknown keys are skipped, so properties after them
        /// are still read, and the result is discarded. An empty value array for a known key makes
        /// First throw.
        /// </summary>
        public PropPortForward(AssetEmbeddedOrReferencedEntry assetEmbeddedOrReferencedEntry) : this()
        {
            var allIsConverted = assetEmbeddedOrReferencedEntry.EmbeddedEntry.Properties.All(p =>
            {
                // If a key appears more than once, the later property overwrites the earlier
                // value, since each case only assigns.
                switch (p.PropertyDefinitionKey)
                {
                    case "!Mode":
                        // Only the first value of a multi-valued property is kept.
                        Mode = p.IntegerValues.First();
                        break;

                    case "!Src":
                        Source = p.StringValues.First();
                        break;

                    case "!SrcPort":
                        SourcePort = p.IntegerValues.First();
                        break;

                    case "!Destination":
                        Destination = p.StringValues.First();
                        break;

                    case "!DestinationPort":
                        DestinationPort = p.IntegerValues.First();
                        break;

                    default:
                        break;
                }

                return true;
            });
        }

        public String EntryDefinitionKey { get; set; }

        public long Mode { get; set; }

        public String Source { get; set; }

        public long SourcePort { get; set; }

        public String Destination { get; set; }

        public long DestinationPort { get; set; }

        public AssetEmbeddedEntry ToEmbeddedEntry()
        {
            // Uses the current EntryDefinitionKey, which callers may have changed from the
            // default.
            var embeddedEntry = new AssetEmbeddedEntry { EntryDefinitionKey = EntryDefinitionKey };

            // Always emits all five properties with one value each, even unset ones: an unset
            // Source is written as a one-element array holding null, and unset numbers as 0.
            var properties = new List<AssetProperty>
            {
                new AssetProperty("!Mode", AssetPropertyType.Integer, new long[] { Mode }),
                new AssetProperty("!Src", AssetPropertyType.String, new string[] { Source }),
                new AssetProperty("!SrcPort", AssetPropertyType.Integer, new long[] { SourcePort }),
                new AssetProperty("!Destination", AssetPropertyType.String, new string[] { Destination }),
                new AssetProperty("!DestinationPort", AssetPropertyType.Integer, new long[] { DestinationPort })
            };

            embeddedEntry.Properties = properties.ToArray();

            return embeddedEntry;
        }

        public override string ToString()
        {
            // Example: Mode 1, Source a, SourcePort 8080, Destination b and DestinationPort 80
            // give "Mode: 1 Source: a Source Port: 8080 Destination: b Destination Port: 80".
            return $"Mode: {Mode.ToString()} Source: {Source} Source Port: {SourcePort.ToString()} Destination: {Destination} Destination Port: {DestinationPort.ToString()}";
        }
    }
}
