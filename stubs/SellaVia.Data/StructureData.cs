// Stand-in for the SellaVia.Data library of the host program, written from what
// SellaVia.Data.WPF calls: only those members, each doing its real work.
using System;

namespace SellaVia.Data
{
    /// <summary>
    /// The structure that the project explorer shows and edits: a root component, the project,
    /// the current element and component, and the clipboard element.
    /// </summary>
    public class StructureData
    {
        #region Events

        public delegate void UpdatingEventHandler(object sender, EventArgs e);
        public delegate void PositionHandlingChangedEventHandler(object sender, EventArgs e);
        public delegate void AddNewElementEventHandler(object sender, AddNewStructureElementEventArgs e);
        public delegate void ElementReplacedEventHandler(object sender, ElementReplacedEventArgs e);

        // Raised by the host's own operations, none of which this library calls.
#pragma warning disable CS0067
        public event UpdatingEventHandler Updating;
        public event PositionHandlingChangedEventHandler PositionHandlingChanged;
        public event ElementReplacedEventHandler ElementReplaced;
#pragma warning restore CS0067
        public event AddNewElementEventHandler AddNewElement;

        #endregion

        #region Fields

        private readonly StructureComponent rootComponent = new StructureComponent { Text = "Root" };
        private readonly DataElement project = new DataElement { Text = "Project" };
        private DataElement selectedElement = null;
        private StructureElement currentElement = null;

        #endregion

        public StructureData()
        {
            AllowingSendEvents = true;
            CurrentComponent = rootComponent;
        }

        #region Properties

        public StructureComponent RootComponent
        {
            get { return rootComponent; }
        }

        public DataElement Project
        {
            get { return project; }
        }

        /// <summary>
        /// Gets/sets the selected element. A structure element becomes the current element, and
        /// the current component is that element if it is a component, else its parent.
        /// </summary>
        public DataElement SelectedElement
        {
            get { return selectedElement; }
            set
            {
                selectedElement = value;
                Refresh();
            }
        }

        public StructureComponent CurrentComponent { get; private set; }

        public StructureElement CopyElement { get; private set; }

        public bool IsCreatingNewPosition { get; set; }

        public int NewPositionNumber { get; set; }

        /// <summary>
        /// While false, no event is raised.
        /// </summary>
        public bool AllowingSendEvents { get; set; }

        #endregion

        #region Operations

        public void SetCurrentComponentToRoot()
        {
            CurrentComponent = rootComponent;
        }

        /// <summary>
        /// Brings the current element and component back in line with the selected element.
        /// </summary>
        public void Refresh()
        {
            currentElement = selectedElement as StructureElement;
            if (currentElement != null) CurrentComponent = currentElement as StructureComponent ?? currentElement.Parent;
        }

        /// <summary>
        /// Removes the current element from its parent; no element is current afterwards.
        /// </summary>
        public void DeleteCurrentElement()
        {
            if (currentElement == null) return;
            currentElement.Parent.List.Remove(currentElement);
            if (CurrentComponent == currentElement) CurrentComponent = currentElement.Parent;
            currentElement = null;
        }

        /// <summary>
        /// Puts a clone of the current element on the clipboard.
        /// </summary>
        public void CreateClone()
        {
            CopyElement = currentElement == null ? null : currentElement.Clone();
        }

        /// <summary>
        /// Appends a clone of the clipboard element to the current component and raises
        /// AddNewElement for it.
        /// </summary>
        public StructureElement AddCopyAtCurrentComponent()
        {
            StructureElement element = CurrentComponent.Add(CopyElement.Clone());
            if (AllowingSendEvents && AddNewElement != null) AddNewElement(this, new AddNewStructureElementEventArgs(element, true));
            return element;
        }

        /// <summary>
        /// Inserts a clone of the clipboard element in front of the current element.
        /// </summary>
        public StructureElement InsertCopyAtCurrentElement()
        {
            StructureComponent parent = currentElement.Parent;
            return parent.Insert(parent.List.IndexOf(currentElement), CopyElement.Clone());
        }

        #endregion
    }
}
