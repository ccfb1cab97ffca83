// Stand-in for the SellaVia.Data library of the host program, written from what
// SellaVia.Data.WPF calls: only those members, each doing its real work.
namespace SellaVia.Data
{
    /// <summary>
    /// An element of the structure tree: a component or a position.
    /// </summary>
    public abstract class StructureElement : DataElement
    {
        private readonly TextEvents textEvent = new TextEvents();

        /// <summary>
        /// Gets/sets the component holding this element.
        /// </summary>
        public StructureComponent Parent { get; set; }

        /// <summary>
        /// Raises TextChanged whenever Text changes.
        /// </summary>
        public TextEvents TextEvent
        {
            get { return textEvent; }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    textEvent.OnTextChanged(this);
                }
            }
        }

        /// <summary>
        /// Returns a deep copy without a parent.
        /// </summary>
        public abstract StructureElement Clone();
    }
}
