using Xamarin.Forms;

namespace QuanoVio.Behaviors
{
    /// <summary>
    /// Keeps an entry's text in Mask as it is typed: X stands for any character and every other
    /// character of the mask is put in at its place, so "XXXXX-XXXXXXX-X" turns 13 digits into
    /// 12345-1234567-1. Text longer than the mask loses its last character.
    /// </summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var text = entry.Text;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(Mask))
                return;
            if (text.Length > Mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }
            for (int i = 0; i < Mask.Length && i < text.Length; i++)
            {
                if (Mask[i] != 'X' && text[i] != Mask[i])
                    text = text.Insert(i, Mask[i].ToString());
            }
            if (entry.Text != text)
                entry.Text = text;
        }
    }
}
