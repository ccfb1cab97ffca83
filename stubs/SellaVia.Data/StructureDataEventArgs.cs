// Stand-in for the SellaVia.Data library of the host program, written from what
// SellaVia.Data.WPF calls: only those members, each doing its real work.
using System;

namespace SellaVia.Data
{
    /// <summary>
    /// Arguments of <see cref="StructureData.AddNewElement"/>.
    /// </summary>
    public class AddNewStructureElementEventArgs : EventArgs
    {
        public AddNewStructureElementEventArgs(StructureElement element, bool doSelect)
        {
            Element = element;
            DoSelect = doSelect;
        }

        public StructureElement Element { get; private set; }

        public bool DoSelect { get; private set; }
    }

    /// <summary>
    /// Arguments of <see cref="StructureData.ElementReplaced"/>.
    /// </summary>
    public class ElementReplacedEventArgs : EventArgs
    {
        public ElementReplacedEventArgs(StructureElement oldElement, StructureElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public StructureElement OldElement { get; private set; }

        public StructureElement NewElement { get; private set; }
    }
}
