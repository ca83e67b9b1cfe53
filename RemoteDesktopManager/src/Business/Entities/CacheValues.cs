/*
 * Holds two cache identifiers and an eight-byte version. The constructor sets empty defaults, and
 * each ShouldSerialize method lets a serializer skip a member that still holds its default.
 */
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class CacheValues
    {
        public CacheValues()
        {
            ConnectionCacheID = String.Empty;
            IntelligentCacheID = String.Empty;
            Version = new byte[8];
        }
        public string ConnectionCacheID { get; set; }
        public string IntelligentCacheID { get; set; }
        public byte[] Version { get; set; }

        public bool ShouldSerializeConnectionCacheID()
        {
            return !String.IsNullOrEmpty(ConnectionCacheID);
        }
        public bool ShouldSerializeIntelligentCacheID()
        {
            return !String.IsNullOrEmpty(IntelligentCacheID);
        }
        public bool ShouldSerializeVersion()
        {
            // Compares element by element with a fresh zeroed array, so Version is written only
            // once some byte has changed.
            return !Version.SequenceEqual(new byte[8]);
        }
    }




}
