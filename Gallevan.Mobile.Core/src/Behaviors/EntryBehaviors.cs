using System.Linq;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.Behaviors
{
    /// <summary>
    /// Base for the entry behaviors: each rewrites the entry's text as it changes.
    /// </summary>
    public abstract class EntryTextBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var text = Rewrite(e.NewTextValue ?? string.Empty);
            if (text != (e.NewTextValue ?? string.Empty))
                entry.Text = text;
        }

        protected abstract string Rewrite(string text);
    }

    /// <summary>
    /// Keeps no more than MaxLength characters.
    /// </summary>
    public class EntryLengthValidatorBehavior : EntryTextBehavior
    {
        public int MaxLength { get; set; }

        protected override string Rewrite(string text) => text.Length > MaxLength ? text.Substring(0, MaxLength) : text;
    }

    /// <summary>
    /// Lays the typed digits into Mask, where each X takes one digit: with XXX-XXX-XXXX, 5551234567
    /// becomes 555-123-4567.
    /// </summary>
    public class MaskedBehavior : EntryTextBehavior
    {
        public string Mask { get; set; }

        protected override string Rewrite(string text)
        {
            var digits = new string(text.Where(char.IsDigit).ToArray());
            var result = string.Empty;
            var next = 0;
            foreach (var symbol in Mask)
            {
                if (next >= digits.Length)
                    break;
                result += symbol == 'X' ? digits[next++] : symbol;
            }
            return result;
        }
    }

    /// <summary>
    /// Keeps only digits.
    /// </summary>
    public class NumericValidationBehavior : EntryTextBehavior
    {
        protected override string Rewrite(string text) => new string(text.Where(char.IsDigit).ToArray());
    }
}
