// Stand-in for the SellaVia.Data library of the host program, written from what
// SellaVia.Data.WPF calls: only those members, each doing its real work.
using System;

namespace SellaVia.Data
{
    /// <summary>
    /// Carries the TextChanged event of a <see cref="StructureElement"/>.
    /// </summary>
    public class TextEvents
    {
        public delegate void TextChangedHandler(object sender, EventArgs e);

        public event TextChangedHandler TextChanged;

        internal void OnTextChanged(object sender)
        {
            if (TextChanged != null) TextChanged(sender, EventArgs.Empty);
        }
    }
}
