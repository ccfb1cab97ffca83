// Stand-in for the SellaVia.Data library of the host program, written from what
// SellaVia.Data.WPF calls: only those members, each doing its real work.
using System.Collections.Generic;

namespace SellaVia.Data
{
    /// <summary>
    /// A component of the structure, holding components and positions.
    /// </summary>
    public class StructureComponent : StructureElement
    {
        private readonly List<DataElement> list = new List<DataElement>();

        public List<DataElement> List
        {
            get { return list; }
        }

        public StructureComponent AddComponent()
        {
            return AddComponent(new StructureComponent { Text = "Component" });
        }

        public StructureComponent AddComponent(StructureComponent component)
        {
            return (StructureComponent)Add(component);
        }

        public StructurePosition AddPosition()
        {
            return AddPosition(new StructurePosition { Text = "Position" });
        }

        public StructurePosition AddPosition(StructurePosition position)
        {
            return (StructurePosition)Add(position);
        }

        public StructureElement Add(StructureElement element)
        {
            return Insert(list.Count, element);
        }

        public StructureElement Insert(int index, StructureElement element)
        {
            element.Parent = this;
            list.Insert(index, element);
            return element;
        }

        public override StructureElement Clone()
        {
            var clone = new StructureComponent { Text = Text };
            foreach (StructureElement element in list)
            {
                clone.Add(element.Clone());
            }
            return clone;
        }
    }
}
