/*
 * Pairs display text with any value, and ToString returns only the text.
 */
namespace Brarenix.ClipArtViewer.Sources
{
    class ComboboxItem
    {
        public string Text { get; set; }
        public object Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
