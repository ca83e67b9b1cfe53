/*
 * Records, for five separate static collections, which property names a connection loader
 * recognizes and what kind of value each name carries. Each Initialize method fills only its own
 * collection with pairs of a name, looked up through Strings.Value by a numeric id, and a
 * ConnectionLoaderPropertyType tag of String, Enum, Bool, Int or Complex. No method reads any
 * collection or calls another, so their relative order is free. A collection holds its entries
 * only after its own method has run, and its field must already be assigned, since calling Add on
 * a null field throws a NullReferenceException.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region Group Properties setter list

        /// <summary>
        /// Fills the group collection with 23 name and tag pairs: 9 String, 7 Enum, 6 Bool and 1
        /// Int. A name is stored with exactly the tag written beside it, so moving a line to
        /// another tag changes how that property's value is classified.
        /// </summary>
        private static void InitializeGroupProperties()
        {
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112052), ConnectionLoaderPropertyType.Enum);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(26609), ConnectionLoaderPropertyType.String);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112077), ConnectionLoaderPropertyType.Enum);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112128), ConnectionLoaderPropertyType.Enum);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112165), ConnectionLoaderPropertyType.Enum);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112196), ConnectionLoaderPropertyType.Enum);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112231), ConnectionLoaderPropertyType.Enum);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(62095), ConnectionLoaderPropertyType.String);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(111824), ConnectionLoaderPropertyType.Bool);
            // This is the only Int-tagged name in any list in this file. Every other
            // numeric-looking setting here is tagged Enum or String instead.
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112283), ConnectionLoaderPropertyType.Int);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112314), ConnectionLoaderPropertyType.String);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112351), ConnectionLoaderPropertyType.String);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112390), ConnectionLoaderPropertyType.String);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112423), ConnectionLoaderPropertyType.String);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112460), ConnectionLoaderPropertyType.String);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(111839), ConnectionLoaderPropertyType.Bool);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112491), ConnectionLoaderPropertyType.String);
            // Ids are not added in ascending order; this one is smaller than several ids
            // registered above it. Keep the written order if anything depends on the sequence in
            // which entries were added.
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112260), ConnectionLoaderPropertyType.Enum);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(111872), ConnectionLoaderPropertyType.Bool);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(111921), ConnectionLoaderPropertyType.Bool);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(111964), ConnectionLoaderPropertyType.Bool);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(112011), ConnectionLoaderPropertyType.Bool);
            c755d4643bca070bd0f6120db4029d9dd.Add(Strings.Value(26539), ConnectionLoaderPropertyType.String);
        }

        #endregion

        #region InternalTab Properties setter list

        /// <summary>
        /// Fills a separate collection with just two names, both tagged String. Because no other
        /// tag kind appears here, every value registered through this list is classified as plain
        /// text.
        /// </summary>
        private static void InitializeLogownProperties()
        {
            cc5451eaddabc43538aa4a93f705daacf.Add(Strings.Value(112516), ConnectionLoaderPropertyType.String);
            cc5451eaddabc43538aa4a93f705daacf.Add(Strings.Value(25353), ConnectionLoaderPropertyType.String);
        }

        #endregion

        #region Entry Connection Properties setter list

        /// <summary>
        /// Fills the entry collection with 19 pairs: 13 String, 4 Enum and 2 Bool. The tags are
        /// interleaved rather than grouped, so check each line's tag individually when adding or
        /// moving a name.
        /// </summary>
        private static void InitializeEntryProperties()
        {
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112897), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112689), ConnectionLoaderPropertyType.Enum);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(101409), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112920), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112995), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113064), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113145), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112732), ConnectionLoaderPropertyType.Enum);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112789), ConnectionLoaderPropertyType.Enum);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113214), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113283), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112541), ConnectionLoaderPropertyType.Bool);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112844), ConnectionLoaderPropertyType.Enum);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(112624), ConnectionLoaderPropertyType.Bool);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113344), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113385), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113434), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113495), ConnectionLoaderPropertyType.String);
            cb0ab7f72c7c2b3ee0a6d86a1309ae22f.Add(Strings.Value(113568), ConnectionLoaderPropertyType.String);
        }

        #endregion

        #region Credential Connection Properties setter list

        /// <summary>
        /// Registers a single credential name, the only name in this file tagged Complex. Its value
        /// is therefore classified as something other than a plain string, enum, bool or int.
        /// </summary>
        private static void InitializeCredentialProperties()
        {
            c403346bf425efec89a78f88871df28d8.Add(Strings.Value(113642), ConnectionLoaderPropertyType.Complex);
        }

        #endregion

        #region HVSecure Connection Properties setter list

        /// <summary>
        /// Fills the HVSecure collection with nine pairs: the first four are tagged String and the
        /// last five are tagged Bool. The entries are grouped by tag in that order.
        /// </summary>
        private static void InitializeHvSecureProperties()
        {
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113836), ConnectionLoaderPropertyType.String);
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113859), ConnectionLoaderPropertyType.String);
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113878), ConnectionLoaderPropertyType.String);
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113897), ConnectionLoaderPropertyType.String);
            // Every remaining entry in this list is Bool-tagged. A new text setting belongs with
            // the four String lines above so the grouping stays intact.
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113669), ConnectionLoaderPropertyType.Bool);
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113708), ConnectionLoaderPropertyType.Bool);
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113737), ConnectionLoaderPropertyType.Bool);
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113780), ConnectionLoaderPropertyType.Bool);
            c416981d6135ac873dce9a136308602b0.Add(Strings.Value(113793), ConnectionLoaderPropertyType.Bool);
        }

        #endregion
    }
}
