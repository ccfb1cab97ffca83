#region

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using SellaVia.Data;
using System.Windows.Media;

#endregion

namespace SellaVia.Data.WPF
{
    /// <summary>
    /// Represents a <see cref="TreeViewItem"/> in a TreeView.
    /// </summary>
    /// <remarks>
    /// This object implements interface <see cref="INotifyPropertyChanged"/> to provide notification
    /// if bindable property have changed. The properties are used by binding to <see cref="TreeViewItem"/> 
    /// in the view.
    /// </remarks>
    internal class TreeViewItemViewModel : INotifyPropertyChanged
    {
        #region Fields

        private string imageSource;
        private DataElement element;
        private int imageIndex;
        private int selectedImageIndex;

        public event PropertyChangedEventHandler PropertyChanged;

        private ObservableCollection<TreeViewItemViewModel> items = new ObservableCollection<TreeViewItemViewModel>();
        private TreeViewItemViewModel parent = null;

        private bool isExpanded = true;
        private bool isSelected = false;
        private bool isEnabled = true;

        private string text = string.Empty;

        private bool isEditable = true;
        private bool isInEditMode = false;

        private EDragDropInsertType dragDropInsertType = EDragDropInsertType.None;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewItemViewModel"/> class.
        /// </summary>
        public TreeViewItemViewModel(TreeViewItemViewModel parent, DataElement element, string text, int imageIndex, int selectedImageIndex)
        {
            this.parent = parent;
            this.element = element;
            this.text = text;
            this.imageIndex = imageIndex;
            this.selectedImageIndex = selectedImageIndex;
            // imageIndex must be a valid index into the tree image list, or construction throws.
            imageSource = ImageSourceProvider.GetInstance().TreeViewImageSources[imageIndex];
            // Keeps the model parent of a component in step with the tree; positions keep their
            // model parent.
            if (parent != null && parent.element is StructureElement && element is StructureComponent)
            {
                ((StructureElement)element).Parent = (StructureComponent)parent.element;
            }
            // Subscribing lets renames made in the model reach the tree text.
            if (element is StructureElement) ((StructureElement) element).TextEvent.TextChanged += new TextEvents.TextChangedHandler(TextEvent_TextChanged);
        }

        private void TextEvent_TextChanged(object sender, EventArgs e)
        {
            // Writes the field, not Text, so the new value is not written back into the element.
            this.text = element.Text;
            firePropertyChangedEvent("Text");
        }
        #endregion // Constructor

        #region Presentation Members

        #region DragDropInsertType

        /// <summary>
        /// Gets/sets how the dragged item is to be insterted.
        /// </summary>
        public EDragDropInsertType DragDropInsertType
        {
            get { return this.dragDropInsertType; }

            set
            {
                if (this.dragDropInsertType != value)
                {
                    this.dragDropInsertType = value;
                    firePropertyChangedEvent("DragDropInsertType");
                }
            }
        }

        #endregion // DragDropInsertType

        #region ToolTipServiceIsEnabled

        /// <summary>
        /// Get the definition, that if the StructurePosition a ToolTip should occur when MouseIsOver or an adorner should be created around.
        /// </summary>
        public bool ToolTipServiceIsEnabled
        {
            get { return (element is StructurePosition); }
        }

        #endregion // ToolTipServiceIsEnabled

        #region Element
        /// <summary>
        /// Gets/sets the data element.
        /// </summary>
        public DataElement Element
        {
            get { return element; }
            internal set
            {
                // The old handler is removed before the new element is subscribed. A new delegate
                // with the same target and method still removes it, because delegates compare by
                // target and method.
                if (element is StructureElement) ((StructureElement)element).TextEvent.TextChanged -= new TextEvents.TextChangedHandler(TextEvent_TextChanged);
                element = value;
                if (element is StructureElement) ((StructureElement)element).TextEvent.TextChanged += new TextEvents.TextChangedHandler(TextEvent_TextChanged);
                firePropertyChangedEvent("Element");
            }
        }
        #endregion //Element

        #region ImageSource

        /// <summary>
        /// Gets the image source to be shown.
        /// </summary>
        public string ImageSource
        {
            get { return imageSource; }
            set
            {
                if (imageSource != value)
                {
                    imageSource = value;
                    firePropertyChangedEvent("ImageSource");
                }
            }
        }

        #endregion // ImageSource

        #region IsEditable

        /// <summary>
        /// Gets/sets whether the text of the element is editable.
        /// </summary>
        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                if (isEditable != value)
                {
                    isEditable = value;
                    firePropertyChangedEvent("IsEditable");
                }
            }
        }

        #endregion // IsEditable

        #region IsInEditMode

        /// <summary>
        /// Gets/sets whether the element is in edit mode.
        /// </summary>
        public bool IsInEditMode
        {
            // Reports false whenever the node is not editable, even if the flag is set. Changing
            // IsEditable raises no IsInEditMode change.
            get { return isEditable && isInEditMode; }
            set
            {
                if (isInEditMode != value)
                {
                    isInEditMode = value;
                    firePropertyChangedEvent("IsInEditMode");
                }
            }
        }

        #endregion // IsInEditMode

        #region Text

        /// <summary>
        /// Gets/sets the text that is assigned in the element.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    // Nodes without an element, such as the folder and group nodes, keep their
                    // text locally only.
                    if (element != null) element.Text = text;
                    firePropertyChangedEvent("Text");
                }
            }
        }

        #endregion // Text

        #region Items

        /// <summary>
        /// Gets the child items of this <see cref="TreeViewItemViewModel"/>.
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> Items
        {
            get { return items; }
        }
        #endregion // Items

        #region IsEnabled

        /// <summary>
        /// Gets/sets whether this item is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    firePropertyChangedEvent("IsEnabled");
                }
            }
        }

        #endregion // IsEnabled

        #region Parent

        /// <summary>
        /// Gets/sets this item's parent. Raises the notification event "Parent".
        /// </summary>
        public TreeViewItemViewModel Parent
        {
            get { return parent; }
            set
            {
                if (parent != value)
                {
                    parent = value;
                    firePropertyChangedEvent("Parent");
                }
            }
        }

        #endregion // Parent

        #region IsExpanded

        /// <summary>
        /// Gets/sets whether the <see cref="TreeViewItem"/> associated with this object
        /// is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    firePropertyChangedEvent("IsExpanded");
                }
            }
        }

        #endregion // IsExpanded

        #region IsSelected

        /// <summary>
        /// Gets/sets whether the <see cref="TreeViewItem"/> associated with this object
        /// is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    firePropertyChangedEvent("IsSelected");
                    // The icon swap follows the selection, using the plain and selected indices
                    // given at construction.
                    if (isSelected) ImageSource = ImageSourceProvider.GetInstance().TreeViewImageSources[selectedImageIndex];
                    else ImageSource = ImageSourceProvider.GetInstance().TreeViewImageSources[imageIndex];
                }
            }
        }

        #endregion // IsSelected

        #endregion // Presentation Members

        #region NotifyPropertyChanged

        /// <summary>
        /// Raise and event, if a property value has changed. The event has to be call in the set-part of the property.
        /// </summary>
        /// <param name="propertyName">name of the changed property </param>
        protected void firePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
