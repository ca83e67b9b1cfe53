/*
 * Holds a key together with display text, so a list control can show the text and still return the
 * key.
 */
namespace Daldevel.RemoteDesktopManager
{
    public class KeyTextPair<TKey>
    {
        public KeyTextPair(TKey key, string value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// List controls show this text.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }
}
