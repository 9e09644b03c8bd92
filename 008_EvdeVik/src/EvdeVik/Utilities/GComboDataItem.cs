/*
 * Pairs a display caption with a key value; ToString yields the caption, so list controls show it,
 * while EnumType hands back the key.
 */
namespace EvdeVik.Utilities
{
    public class GComboDataItem<K>
    {
        string m_caption;
        K m_keytype;

        public GComboDataItem(string caption, K e) {
            m_caption = caption;
            m_keytype = e; 
        }

        public override string ToString()
        {
            return m_caption;
        }

        public K EnumType {
            get {
                return m_keytype;
            }
        }
    }
}
