/*
 * Builds and maintains a tree of TreeViewItemViewModel nodes that mirrors a StructureData model,
 * and runs the explorer's commands and text search on it. The tree has a root folder node holding
 * an optional project node and a positions node, under which the root component's elements hang
 * recursively; posNode refers to that positions node. Model events either rebuild the whole tree
 * or patch single nodes, while commands change the model first and then add, insert or remove the
 * matching node. Search collects matching nodes into a list walked with next and previous, and
 * that list is cleared whenever the tree is rebuilt.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

namespace SellaVia.Data.WPF
{
    /// <summary>
    /// UI-related data and operations for the project explorer tree.
    /// Wraps a <see cref="StructureData"/> and provides property change
    /// notification.  The view model is 'wrapping' the model so that the model can
    /// remain unaware of all UI concerns.
    /// </summary>
    internal class ProjectExplorerViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Field

        /// <summary>
        /// CreateNewCollection clears and refills this same instance rather than replacing it, so
        /// bindings to Items keep receiving change notifications.
        /// </summary>
        private ObservableCollection<TreeViewItemViewModel> items = new ObservableCollection<TreeViewItemViewModel>();
        private StructureData data = null;
        private bool showStatusInIcon = false;
        /// <summary>
        /// Replaced on each rebuild, so a reference taken before a rebuild points at a node no
        /// longer in the tree.
        /// </summary>
        private TreeViewItemViewModel posNode = null;
        /// <summary>
        /// Set while Insert pastes a copy so that data_AddNewElement leaves the node it adds
        /// unselected.
        /// </summary>
        private bool isCopyFromClipBoard = false;
        /// <summary>
        /// Matches of the last find in depth-first order, parent before children; findIndex points
        /// into it, and -1 means nothing is shown yet.
        /// </summary>
        private IList<TreeViewItemViewModel> findCollection = new List<TreeViewItemViewModel>();
        private int matches = 0;
        private int findIndex = -1;
        /// <summary>
        /// Read by CreateNewCollection; the setter rebuilds the tree.
        /// </summary>
        private bool projectNodeVisibility = true;

        #endregion //Field

        #region Construction

        public ProjectExplorerViewModel(StructureData data)
        {
            this.data = data;
            // The handlers stay attached for the data object's lifetime, since nothing here
            // detaches them; data must be non-null or this line throws.
            data.Updating += new StructureData.UpdatingEventHandler(data_Updating);
            data.PositionHandlingChanged += new StructureData.PositionHandlingChangedEventHandler(data_PositionHandlingChanged);
            data.AddNewElement += new StructureData.AddNewElementEventHandler(data_AddNewElement);
            data.ElementReplaced += new StructureData.ElementReplacedEventHandler(data_ElementReplaced);
            CreateNewCollection();
        }

        #endregion //Construction

        #region DataHandling

        private void data_PositionHandlingChanged(object sender, EventArgs e)
        {
        }

        private void data_ElementReplaced(object sender, ElementReplacedEventArgs e)
        {
            // Searches only below posNode, so an element outside it is not found. A found node
            // keeps its place and children, and only its Element changes.
            TreeViewItemViewModel node = GetDataTreeNode(posNode, e.OldElement);
                if (node != null)
                {
                    node.Element = e.NewElement;
                }
        }

        private void data_AddNewElement(object sender, AddNewStructureElementEventArgs e)
        {
            StructureElement parent = e.Element.Parent;
            TreeViewItemViewModel newNode = null;
            // Elements of the root component hang directly under posNode; deeper elements go under
            // their parent's node, searched from the root folder down.
            if (e.Element.Parent == data.RootComponent)
            {
                newNode = AddDataTreeNode(posNode, e.Element);
            }
            else
            {
                // If the parent's node is not in the tree, no node is added and nothing is
                // selected.
                TreeViewItemViewModel node = GetDataTreeNode(this.items[0], e.Element.Parent);
                if (node != null)
                {
                    newNode = AddDataTreeNode(node, e.Element);
                }
            }
            // Selection is skipped during Insert's paste. AllowingSendEvents is turned off while
            // the node is selected and turned back on only in a later dispatcher callback, so work
            // the selection triggers on this pass runs with it off.
            if (newNode != null & !(isCopyFromClipBoard))
            {
                data.AllowingSendEvents = false;
                newNode.IsSelected = e.DoSelect;
                Application.Current.Dispatcher.BeginInvoke(new Action(() => data.AllowingSendEvents = true));
            }
        }

        private void data_Updating(object sender, EventArgs e)
        {
            // Any model update discards the tree; rebuilt nodes start expanded, and only the node
            // of data.SelectedElement is selected.
            CreateNewCollection();
        }

        #endregion //DataHandling
        #region Properties

        #region ViewModel

        /// <summary>
        /// Returns the collection of available TreeView items.
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> Items
        {
            get { return items; }
        }

        /// <summary>
        /// Gets the ToolTips of the Find-ToolBar Buttons
        /// </summary>
        public string[] FindToolTipText
        {
            get
            {
                return new string[] {
                     Properties.Resources.InputSearchTextAndPressEnterToStartTheSearch,
                     Properties.Resources.Previous,
                     Properties.Resources.Next};
            }
        }

        /// <summary>
        /// Gets the Find-Description for the StatusBar
        /// </summary>
        public string Find_Description
        {
            get { return string.Format("{0}:", Properties.Resources.Find); }
        }

        /// <summary>
        /// Gets the index of the actual Find-Match.
        /// </summary>
        public int FindIndex
        {
            get { return findIndex; }
            private set
            {
                if (findIndex != value)
                {
                    findIndex = value;
                    firePropertyChangedEvent("FindIndex");
                }
            }
        }


        /// <summary>
        /// Gets the Find-Description for the StatusBar containing the actual number of Matches.
        /// </summary>
        public string Matches
        {
            get { return String.Format(Properties.Resources.Matches, matches); }
        }

        /// <summary>
        /// Gets the actual number of Find-Matches.
        /// </summary>
        public int CountMatches
        {
            get { return matches; }
            private set
            {
                if (matches != value)
                {
                    matches = value;
                    // The change is announced under the name Matches, the formatted text built
                    // from this count.
                    firePropertyChangedEvent("Matches");
                }
            }
        }

        public bool ShowStatusInIcon
        {
            get { return showStatusInIcon; }
            // Read only when nodes are created, so a change shows after the next rebuild.
            set { showStatusInIcon = value; }
        }

        /// <summary>
        /// Gets icon source list.
        /// </summary>
        public IList<string> ImageSources
        {
            get { return ImageSourceProvider.GetInstance().ToolBarImageSources; }
        }

        public bool ProjectNodeVisibility
        {
            get { return projectNodeVisibility; }
            set
            {
                projectNodeVisibility = value;
                // Rebuilds even when the value is unchanged.
                Update();
            }
        }

        #endregion //ViewModel

        #region Command

        public void NewComponent(TreeViewItemViewModel selectedItem)
        {
            // The element is added to data.CurrentComponent while its node goes under parentNode;
            // GetParentNode aligns the current component itself only in its fallback case, by
            // setting it to the root.
            TreeViewItemViewModel parentNode = GetParentNode(selectedItem);
            AddDataTreeNode(parentNode, data.CurrentComponent.AddComponent());
        }

        public void NewPosition(TreeViewItemViewModel selectedItem)
        {
            // AddDataTreeNode reads this flag to number and select the new position, so it is set
            // just before the add and cleared right after.
            data.IsCreatingNewPosition = true;
            TreeViewItemViewModel parentNode = GetParentNode(selectedItem);
            AddDataTreeNode(parentNode, data.CurrentComponent.AddPosition());
            data.IsCreatingNewPosition = false;
        }

        public void Remove(TreeViewItemViewModel item)
        {
            // The model deletes its current element while the tree drops item, so both must refer
            // to the same element; item and its Parent must be non-null.
            TreeViewItemViewModel parent = item.Parent;
            data.DeleteCurrentElement();
            parent.Items.Remove(item);
        }
        
        public void Copy()
        {
            data.Refresh();
            data.CreateClone();
        }

        public void Cut(TreeViewItemViewModel item)
        {
            // Copy runs before Remove so that the element is cloned while it still exists.
            Copy();
            Remove(item);
        }

        public void Insert(TreeViewItemViewModel selectedItem)
        {
            StructureElement newElement = null;
            StructureComponent parentComponent = null;
            
            // With a selected component the copy is added inside it; with a selected position it
            // is inserted in front of that position among its siblings. Otherwise the second
            // branch adds it to the root component and appends its node under posNode.
            if ((selectedItem != null) & (data.CopyElement != null) & (data.SelectedElement is StructureElement))
            {
                isCopyFromClipBoard = true;
                if ((selectedItem.Element is StructureComponent))
                {
                    // No node is created here, only the model changes; if AddNewElement is raised
                    // meanwhile, isCopyFromClipBoard keeps that node unselected.
                    newElement = data.AddCopyAtCurrentComponent();
                    parentComponent = selectedItem.Element as StructureComponent;
                }
                else
                {
                    newElement = data.InsertCopyAtCurrentElement();
                    // The new node takes the selected node's index, pushing the selected node one
                    // place down.
                    InsertDataTreeNode(selectedItem, newElement);                    
                    parentComponent = newElement.Parent;
                }
                isCopyFromClipBoard = false;
            }
            else
            {
                isCopyFromClipBoard = true;
                var posNode = this.posNode;
                data.SetCurrentComponentToRoot();
                newElement = data.CopyElement.Clone();
                if (data.CopyElement is StructureComponent)
                {
                    newElement = data.CurrentComponent.AddComponent((StructureComponent)newElement);
                    AddDataTreeNode(posNode, newElement);
                }
                else if (data.CopyElement is StructurePosition)
                {
                    newElement = data.CurrentComponent.AddPosition((StructurePosition)newElement);
                    AddDataTreeNode(posNode, newElement);
                }                
                parentComponent = newElement.Parent;
                isCopyFromClipBoard = false;
            }
            if ((newElement != null))
            {
                // Starts at -1, so a single exact match brings the count to 0, and then no number
                // is appended.
                int equalDataElements = -1;
                int insertIndex = 2;
                List<int> numbers = new List<int>();
                
                //Define the pattern for a insertcopy found in the actual component
                string pattern = string.Format(@"{0}( *\((?<Count>\d*)\))?$", Regex.Match(Properties.Resources.InsertCopy, @"\ *-\ *\w*(\ *\w*)*"));
                foreach (DataElement element in parentComponent.List)
                {
                    // Only texts containing the new text are considered; exact equals count
                    // directly, while other texts count only if they end in the copy suffix.
                    if (element.Text.Contains(newElement.Text))
                    {
                        if (element.Text == newElement.Text) equalDataElements++;
                        else
                        {
                            var match = Regex.Match(element.Text, pattern);
                            if (match.Success)
                            {
                                equalDataElements++;
                                // An empty bracket pair still counts as a copy but adds no number.
                                if (match.Groups["Count"].Length > 0)
                                {
                                    numbers.Add(Convert.ToInt16(match.Groups["Count"].Value));
                                }
                            }
                        }
                    }
                }
                // Finds the lowest free copy number. Example: new text A with existing A,
                // A+suffix, A+suffix (1) and A+suffix (3) gives count 3 and sorted numbers [1,3].
                // The gap at index 1, where 3 > 2, makes the number 2.
                numbers.Sort();
                // With no gap in the numbers, the count itself is used as the number.
                insertIndex = equalDataElements;
                for (int i = 0; i < numbers.Count; i++)
                {
                    if (numbers[i] > i + 1)
                    {
                        insertIndex = i + 1;
                        break;
                    }
                }
                string number = string.Empty;
                if (equalDataElements > 0)
                    number = string.Format(" ({0})", insertIndex);
                // {0} receives the current text and {1} the bracketed number or an empty string.
                newElement.Text = string.Format(Properties.Resources.InsertCopy, newElement.Text, number);
            }
        }

        #endregion // Command

        #region FindFilter

        public void find(string text)
        {
            // Clearing first means an empty or invalid search ends with zero matches and FindIndex
            // at -1.
            ClearFind();
            if (text.Length > 0)
            {
                // Only nodes below the Positions node are searched. The text is used as a
                // case-insensitive regular expression, so characters such as brackets take their
                // regex meaning. Text that is no valid pattern, such as an open bracket, finds
                // nothing.
                try
                {
                    for (int i = 0; i < posNode.Items.Count; i++)
                    {
                        // posNode itself is not tested, only its descendants.
                        FindItems(posNode.Items[i], text);
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            // Keeps CountMatches equal to findCollection.Count, which the guard in ClearFind
            // relies on.
            CountMatches = findCollection.Count;
        }

        public void ClearFind()
        {
            if (CountMatches != 0)
            {
                findCollection.Clear();
                CountMatches = 0;
                FindIndex = -1;
            }
        }

        #endregion

        public void Update()
        {
            CreateNewCollection();
        }

        #endregion // Properties

        #region Aux

        /// <summary>
        /// Resolves where a new element goes. A component selection is its own parent; a position
        /// selection uses the position's parent node. No selection, or a node whose element is
        /// neither kind, falls back to posNode and makes the root the model's current component.
        /// </summary>
        private TreeViewItemViewModel GetParentNode(TreeViewItemViewModel item)
        {
            TreeViewItemViewModel parentNode = null;
            if (item != null)
            {
                if ((item.Element is StructureComponent))
                {
                    parentNode = item;
                }
                else if((item.Element is StructurePosition))
                {
                    parentNode = item.Parent;
                }
            }
            if (parentNode == null)
            {
                parentNode = posNode;
                data.SetCurrentComponentToRoot();
            }
            else
            {
                // A position directly under posNode gets posNode here, whose element is null, so
                // this check also applies the root fallback.
                if (!(parentNode.Element is StructureComponent) & !(parentNode.Element is StructurePosition))
                {
                    parentNode = posNode;
                    data.SetCurrentComponentToRoot();
                }
            }
            return parentNode;
        }

        private void CreateNewCollection()
        {
            // The old matches belong to the old nodes, so they are dropped with them.
            ClearFind();
            // The field is null during the rebuild and restored at the end; the same collection
            // object is cleared and refilled.
            var newItems = items;
            items = null;
            newItems.Clear();
            if (data != null)
            {
                var projectFolderNode = new TreeViewItemViewModel(null, null, Properties.Resources.Projectfolder, 0, 0);
                projectFolderNode.IsEditable = false;
                newItems.Add(projectFolderNode);

                if (projectNodeVisibility)
                {
                    var projectNode = new TreeViewItemViewModel(projectFolderNode, data.Project, Properties.Resources.Project, 1, 1);
                    projectNode.IsEditable = false;
                    projectFolderNode.Items.Add(projectNode);
                }

                // A fresh positions node; data_AddNewElement, GetParentNode and find all use this
                // new reference.
                posNode = new TreeViewItemViewModel(projectFolderNode, null, Properties.Resources.Positions, 2, 2);
                posNode.IsEditable = false;
                projectFolderNode.Items.Add(posNode);

                // Each root element is added with its whole subtree through AddDataTreeNode's
                // recursion.
                foreach (StructureElement element in data.RootComponent.List)
                {
                    AddDataTreeNode(posNode, element);
                }
            }
            items = newItems;
        }

        /// <summary>
        /// Creates the node for newElement under parentNode and, for a component, recurses through
        /// its children. An element that is neither a component nor a position gets no node, and
        /// null is returned.
        /// </summary>
        private TreeViewItemViewModel AddDataTreeNode(TreeViewItemViewModel parentNode, StructureElement newElement)
        {
            TreeViewItemViewModel newNode = null;
            if ((newElement is StructureComponent))
            {
                // Components use images 3 and 4. The node constructor also sets a component's
                // Parent to the parent node's element when that element is a StructureElement.
                newNode = new TreeViewItemViewModel(parentNode, newElement, newElement.Text, 3, 4);
                newNode.IsEditable = true;
                parentNode.Items.Add(newNode);
                // Only the node of the model's selected element is selected, which restores the
                // selection after a rebuild.
                newNode.IsSelected = (data.SelectedElement != null) && (newElement == data.SelectedElement);
                StructureComponent structureComponent = (StructureComponent)newElement;
                foreach (StructureElement element in structureComponent.List)
                {
                    AddDataTreeNode(newNode, element);
                }
            }
            else if ((newElement is StructurePosition))
            {
                int firstIndex = 5;
                int secondIndex = 6;
                if (showStatusInIcon)
                {
                    // With status icons, a status value s moves the image pair to 7+2s and 8+2s;
                    // for example, status 0 gives 7 and 8.
                    firstIndex += 2 * ((int)((StructurePosition)newElement).Status + 1);
                    secondIndex = firstIndex + 1;
                }
                if (data.IsCreatingNewPosition)
                {
                    // This changes the model element's text before the node copies it. The first
                    // new position keeps its text; when NewPositionNumber is 2 the text gains "
                    // (2)" and the counter becomes 3.
                    if (data.NewPositionNumber > 0) newElement.Text += string.Format(" ({0})", data.NewPositionNumber);
                    data.NewPositionNumber++;
                }
                newNode = new TreeViewItemViewModel(parentNode, newElement, newElement.Text, firstIndex, secondIndex);
                newNode.IsEditable = true;
                parentNode.Items.Add(newNode);
                    // && binds tighter than ||, so a newly created position is always selected;
                    // otherwise only the model's selected element is.
                    newNode.IsSelected = data.IsCreatingNewPosition || (data.SelectedElement != null) && (newElement == data.SelectedElement);
            }
            return newNode;
        }

        /// <summary>
        /// Places the new node in front of atNode among atNode's siblings, so atNode must have a
        /// parent. Positions inserted here get no numbering and no selection, while a component's
        /// children are added through AddDataTreeNode.
        /// </summary>
        private TreeViewItemViewModel InsertDataTreeNode(TreeViewItemViewModel atNode, StructureElement newElement)
        {
            if ((atNode == null) | (newElement == null)) return null;
            TreeViewItemViewModel newNode = null;
            var parent = atNode.Parent;
                // Example: atNode at index 2 puts the new node at 2 and shifts atNode to 3.
                int index = parent.Items.IndexOf(atNode);
                if ((newElement is StructureComponent))
                {
                    newNode = new TreeViewItemViewModel(parent, newElement, newElement.Text, 3, 4);
                    // No position numbering or selection is applied to component nodes made here.
                    newNode.IsEditable = true;
                    parent.Items.Insert(index, newNode);
                    StructureComponent structureComponent = (StructureComponent)newElement;
                    foreach (StructureElement element in structureComponent.List)
                    {
                        AddDataTreeNode(newNode, element);
                    }
                }
                else if ((newElement is StructurePosition))
                {

                    int firstIndex = 5;
                    int secondIndex = 6;
                    if (showStatusInIcon)
                    {
                        firstIndex += 2 * ((int)((StructurePosition)newElement).Status + 1);
                        secondIndex = firstIndex + 1;
                    }
                    newNode = new TreeViewItemViewModel(parent, newElement, newElement.Text, firstIndex, secondIndex);
                    newNode.IsEditable = true;
                    parent.Items.Insert(index, newNode);

                }
            return newNode;
        }

        /// <summary>
        /// Depth-first pre-order search returning the first descendant whose Element == element;
        /// the start node itself is not compared, and null means not found.
        /// </summary>
        private TreeViewItemViewModel GetDataTreeNode(TreeViewItemViewModel node, StructureElement element)
        {
            foreach (TreeViewItemViewModel item in node.Items)
            {
                if (item.Element == element)
                {
                    return item;
                }
                TreeViewItemViewModel childNode = GetDataTreeNode(item, element);
                if (childNode != null) return childNode;
            }
            return null;
        }

        private void FindItems(TreeViewItemViewModel item, string pattern)
        {
            // An invalid pattern throws ArgumentException on the first call, which find catches.
            Match match = Regex.Match(item.Text, pattern, RegexOptions.IgnoreCase);
            if (match.Success) findCollection.Add(item);
            foreach (TreeViewItemViewModel subItem in item.Items)
            {
                FindItems(subItem, pattern);
            }
        }

        public TreeViewItemViewModel NextFindItem()
        {
            // Stops at the last match instead of wrapping: with 3 matches the index runs 0, 1, 2,
            // 2. With no matches, Count-1 is -1 and null is returned.
            var actualIndex = Math.Min(findIndex + 1, findCollection.Count - 1);
            if (actualIndex > -1)
            {
                FindIndex = actualIndex;
                SetParentExpanded(findCollection[actualIndex]);
                return findCollection[actualIndex];
            }
            else return null;
        }

        public TreeViewItemViewModel PreviousFindItem()
        {
            // Stops at the first match: from index 0 the result is -1, so null is returned and
            // FindIndex stays 0.
            var actualIndex = Math.Max(findIndex - 1, -1);
            if (actualIndex > -1)
            {
                FindIndex = actualIndex;
                SetParentExpanded(findCollection[actualIndex]);
                return findCollection[actualIndex];
            }
            else return null;
        }

        private void SetParentExpanded(TreeViewItemViewModel item)
        {
            // Expands every ancestor up to the root so that the returned match is visible.
            if (item.Parent != null)
            {
                item.Parent.IsExpanded = true;
                SetParentExpanded(item.Parent);
            }
        }

        #endregion

        #region NotifyPropertyChanged

        protected void firePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
