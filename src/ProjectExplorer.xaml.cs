/*
 * Code-behind for a WPF control that shows a StructureData tree in a TreeView, with a toolbar, a
 * context menu and a search box. Dependency properties copy brushes and visibilities onto named
 * child elements or onto the ProjectExplorerViewModel, and routed command handlers pass the
 * selected node to that view model. Dragging works in stages: a mouse move past 2 pixels starts
 * DoDragDrop, and the drag events mark the target node's DragDropInsertType by pointer height.
 * Drop records the target, and moveItem rebuilds both the model and the node lists once DoDragDrop
 * returns Move. Each mouse-up restarts a 300 ms timer, and a lone click on the node already
 * tracked as selected puts it into edit mode.
 */
namespace SellaVia.Data.WPF
{
	/// <summary>
	/// ProjectExplorer.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class ProjectExplorer
	{
		/// <summary>
		/// Defaults to null. Its change callback moves the language handler from the old command to
		/// the new one.
		/// </summary>
		public static readonly System.Windows.DependencyProperty LanguageChangeCommandProperty = System.Windows.DependencyProperty.Register("LanguageChangeCommand", typeof(SellaVia.WPF.Controlls.ILanguageChangeCommand), typeof(ProjectExplorer), new System.Windows.PropertyMetadata(null, OnLanguageChangeCommandChanged));


		/// <summary>
		/// The edited structure. Selection writes SelectedElement, and insert_CanExecute reads
		/// CopyElement. It stays null if only the parameterless constructor runs.
		/// </summary>
		StructureData data;
		/// <summary>
		/// The view model built from data and used as this control's DataContext. The command, find
		/// and drag code all index into its Items.
		/// </summary>
		ProjectExplorerViewModel vm;

		/// <summary>
		/// Defaults to white. The callback copies each new brush straight onto
		/// ProjectTreeView.Background.
		/// </summary>
		public static readonly System.Windows.DependencyProperty TreeViewBackgroundProperty = System.Windows.DependencyProperty.Register("TreeViewBackground", typeof(System.Windows.Media.Brush), typeof(ProjectExplorer), new System.Windows.PropertyMetadata(System.Windows.Media.Brushes.White, OnTreeViewBackgroundChanged));
        /// <summary>
        /// It has no default metadata and no change callback, so nothing in this code-behind reacts
        /// when it is set.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ToolBarTrayBackgroundProperty = System.Windows.DependencyProperty.Register("ToolBarTrayBackground", typeof(System.Windows.Media.Brush), typeof(ProjectExplorer));
		/// <summary>
		/// Defaults to black and has no change callback.
		/// </summary>
		public static readonly System.Windows.DependencyProperty ItemTextBrushProperty = System.Windows.DependencyProperty.Register("ItemTextBrush", typeof(System.Windows.Media.Brush), typeof(ProjectExplorer), new System.Windows.PropertyMetadata(System.Windows.Media.Brushes.Black));
		/// <summary>
		/// Defaults to green and has no change callback.
		/// </summary>
		public static readonly System.Windows.DependencyProperty DragDropBrushProperty = System.Windows.DependencyProperty.Register("DragDropBrush", typeof(System.Windows.Media.Brush), typeof(ProjectExplorer), new System.Windows.PropertyMetadata(System.Windows.Media.Brushes.Green));
        /// <summary>
        /// The callback copies the value onto TopToolBarTray.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ToolBarVisibilityProperty = System.Windows.DependencyProperty.Register("ToolBarVisibility", typeof(System.Windows.Visibility), typeof(ProjectExplorer), new System.Windows.PropertyMetadata(System.Windows.Visibility.Visible, OnToolBarVisibilityChanged));
        /// <summary>
        /// The callback copies the value onto SearchBar.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SearchBarVisibilityProperty = System.Windows.DependencyProperty.Register("SearchBarVisibility", typeof(System.Windows.Visibility), typeof(ProjectExplorer), new System.Windows.PropertyMetadata(System.Windows.Visibility.Visible, OnSearchBarVisibilityChanged));
        /// <summary>
        /// The callback turns the value into a bool on the view model. The value also decides
        /// whether the root's second child is locked against editing and dragging.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ProjectNodeVisibilityProperty = System.Windows.DependencyProperty.Register("ProjectNodeVisibility", typeof(System.Windows.Visibility), typeof(ProjectExplorer), new System.Windows.PropertyMetadata(System.Windows.Visibility.Visible, OnProjectNodeVisibilityChanged));

		/// <summary>
		/// The container the drag shadow was built from. Being non-null means a shadow exists.
		/// RemoveAdorner clears it, so the next DragEnter can build a new one.
		/// </summary>
		System.Windows.Controls.TreeViewItem clickSource = null;
		/// <summary>
		/// Set to the container under the pointer while a drop target is valid.
		/// SetDragDropEffectsNone clears it.
		/// </summary>
		System.Windows.Controls.TreeViewItem currentDragDropContainer = null;
		/// <summary>
		/// The node whose DragDropInsertType was last set. It is kept so SetDragDropEffectsNone can
		/// put that node back to None when the pointer moves on or the drag ends.
		/// </summary>
		TreeViewItemViewModel currentTreeViewItemViewModel = null;
		/// <summary>
		/// The drag shadow drawn over the tree. It exists only between InitializeAdornerLayer and
		/// RemoveAdorner.
		/// </summary>
		MoveItemAdorner adorner = null;

		/// <summary>
		/// The drag shadow is drawn at half opacity.
		/// </summary>
		double dragAdornerOpacity = 0.5;

		/// <summary>
		/// Where the left button went down, relative to the tree. MouseMove measures the 2-pixel
		/// drag threshold from this point.
		/// </summary>
		System.Windows.Point lastMouseDown;
		/// <summary>
		/// Set by Drop only when it accepts a target. MouseMove reads it after DoDragDrop returns,
		/// and moveItem clears it.
		/// </summary>
		TreeViewItemViewModel _targetItem;

		/// <summary>
		/// True while the deferred selection handler runs. A timer click that lands in that window
		/// does not start editing.
		/// </summary>
		bool isMouseDoubleClickLock = false;

		/// <summary>
		/// The timer restarts on each counted mouse-up. When it fires, it decides between a single
		/// click and several clicks.
		/// </summary>
		System.Windows.Threading.DispatcherTimer clickWaiter;
		/// <summary>
		/// Counts the mouse-ups seen since the timer last fired. The Tick handler resets it to 0.
		/// </summary>
		int clickCount = 0;
		/// <summary>
		/// Milliseconds the timer waits after the last mouse-up before it fires.
		/// </summary>
		const int waitTime = 300;

		/// <summary>
		/// Set by the deferred selection handler and cleared by the next left press on an item's
		/// text or image. While it is set, a single click does not enter edit mode.
		/// </summary>
		bool isSelectedItemChanged = false;

		internal ProjectExplorer()
		{
			// The command is built before InitializeComponent, so its CanExecute delegate can run
			// while ProjectTreeView is still null. new_CanExecute checks for that case.
			ToolBarCommands.NewPosition = new SellaVia.WPF.Controlls.DelegateCommand(newPosition_Executed, new_CanExecute);

            this.InitializeComponent();
            // The toolbar and the context menu get their own view models instead of inheriting the
            // control's DataContext.
            this.TopToolBar.DataContext = new ToolBarViewModel();
            this.ProjectTreeViewContextMenu.DataContext = new ContextMenuViewModel();
            m_languageChangedEventHandler = new SellaVia.WPF.Controlls.LanguageChangeEventHandler(OnLanguageChanged);

			// A context menu sits outside the control's visual tree. Pointing each menu item's
			// CommandTarget at the tree routes its commands through the tree's handlers and
			// selection. Entries that are not MenuItems are skipped.
			for (int i = 0; i < this.ProjectTreeViewContextMenu.Items.Count; i++)
			{
				var item = this.ProjectTreeViewContextMenu.Items[i] as System.Windows.Controls.MenuItem;
				if (item != null) item.CommandTarget = this.ProjectTreeView;
			}

			this.clickWaiter = new System.Windows.Threading.DispatcherTimer();
			// When the timer fires, exactly one mouse-up since the last tick counts as a click.
			// Two or more do nothing, so a double click never enters edit mode through this path.
			this.clickWaiter.Tick += (s, e) =>
			{
				switch (this.clickCount)
				{
					case 1:
						this.ProjectTreeView_MouseClick();
						break;
					case 2:
						break;
				}

				// The count is reset and the timer stopped, so each burst of clicks makes the
				// timer fire only once.
				this.clickCount = 0;
				this.clickWaiter.Stop();
			};
			this.clickWaiter.Interval = System.TimeSpan.FromMilliseconds(waitTime);
        }

		/// <summary>
		/// this() runs first, so the child controls and the click timer exist before the view model
		/// is attached.
		/// </summary>
		public ProjectExplorer(StructureData data)
			: this()
		{
			this.data = data;
			this.vm = new ProjectExplorerViewModel(data);
			this.DataContext = this.vm;
		}
		#region Binding Value

		/// <summary>
		/// The list lives in the ImageSourceProvider instance from GetInstance(), not in this
		/// control. The setter sets the toolbar's DataContext to null and back, because assigning
		/// the same object again would not refresh its bindings.
		/// </summary>
		public System.Collections.Generic.IList<string> ToolBarImageSources
		{
			get
			{
				return ImageSourceProvider.GetInstance().ToolBarImageSources;
			}
			set
			{
				ImageSourceProvider.GetInstance().ToolBarImageSources = value;
				var dataContext = TopToolBar.DataContext;

				TopToolBar.DataContext = null;
				TopToolBar.DataContext = dataContext;
			}
		}
		/// <summary>
		/// Also stored in the ImageSourceProvider instance. Unlike the toolbar setter, this one
		/// does not rebind anything.
		/// </summary>
		public System.Collections.Generic.IList<string> TreeViewImageSources
		{
			get
			{
				return ImageSourceProvider.GetInstance().TreeViewImageSources;
			}
			set
			{
				ImageSourceProvider.GetInstance().TreeViewImageSources = value;
			}
		}
		public System.Windows.Media.Brush TreeViewBackground
		{
			get
			{
				return (System.Windows.Media.Brush)this.GetValue(TreeViewBackgroundProperty);
			}
			set
			{
				this.SetValue(TreeViewBackgroundProperty, value);
			}
		}
		/// <summary>
		/// Pushes the new brush onto the tree. Since the cast uses as, a value that is not a Brush
		/// becomes null.
		/// </summary>
		static void OnTreeViewBackgroundChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs args)
		{
			ProjectExplorer control = sender as ProjectExplorer;
			control.ProjectTreeView.Background = args.NewValue as System.Windows.Media.Brush;
		}
		public System.Windows.Media.Brush ToolBarTrayBackground
		{
			get
			{
				return (System.Windows.Media.Brush)this.GetValue(ToolBarTrayBackgroundProperty);
			}
			set
			{
				this.SetValue(ToolBarTrayBackgroundProperty, value);
			}
		}
		public System.Windows.Media.Brush ItemTextBrush
		{
			get
			{
				return (System.Windows.Media.Brush)this.GetValue(ItemTextBrushProperty);
			}
			set
			{
				this.SetValue(ItemTextBrushProperty, value);
			}
		}
		public System.Windows.Media.Brush DragDropBrush
		{
			get
			{
				return (System.Windows.Media.Brush)this.GetValue(DragDropBrushProperty);
			}
			set
			{
				this.SetValue(DragDropBrushProperty, value);
			}
		}
		public System.Windows.Visibility ToolBarVisibility
		{
			get
			{
				return (System.Windows.Visibility)this.GetValue(ToolBarVisibilityProperty);
			}
			set
			{
				this.SetValue(ToolBarVisibilityProperty, value);
			}
		}
		/// <summary>
		/// Shows or hides the whole toolbar tray.
		/// </summary>
		static void OnToolBarVisibilityChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs args)
		{
			ProjectExplorer control = sender as ProjectExplorer;
			control.TopToolBarTray.Visibility = (System.Windows.Visibility)args.NewValue;
		}
		public System.Windows.Visibility SearchBarVisibility
		{
			get
			{
				return (System.Windows.Visibility)this.GetValue(SearchBarVisibilityProperty);
			}
			set
			{
				this.SetValue(SearchBarVisibilityProperty, value);
			}
		}
		/// <summary>
		/// Shows or hides the search bar.
		/// </summary>
		static void OnSearchBarVisibilityChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs args)
		{
			ProjectExplorer control = sender as ProjectExplorer;
			control.SearchBar.Visibility = (System.Windows.Visibility)args.NewValue;
		}
		public System.Windows.Visibility ProjectNodeVisibility
		{
			get
			{
				return (System.Windows.Visibility)this.GetValue(ProjectNodeVisibilityProperty);
			}
			set
			{
				this.SetValue(ProjectNodeVisibilityProperty, value);
			}
		}
		/// <summary>
		/// Visible becomes true. Hidden and Collapsed both become false.
		/// </summary>
		static void OnProjectNodeVisibilityChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs args)
		{
			ProjectExplorer control = sender as ProjectExplorer;
			control.vm.ProjectNodeVisibility = ((System.Windows.Visibility)args.NewValue == System.Windows.Visibility.Visible);
		}
		#endregion
		#region Toolbar Event
		/// <summary>
		/// The work is posted through BeginInvoke, so it runs after the TreeView has finished its
		/// own selection change. Inside it, the selected element follows the new node, the tracked
		/// node m_selectedTreeViewItem is updated, and the lock flag is held for the whole pass.
		/// </summary>
		private void TreeView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
		{
			
			System.Windows.Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
			{
				// Both flags go up at once. The lock is released at each exit below, but
				// isSelectedItemChanged stays set until the next left press on an item's text or
				// image.
				this.isSelectedItemChanged = true; this.isMouseDoubleClickLock = true;

				var localSelectedTreeViewItem = this.m_selectedTreeViewItem;
				var prevElement = this.data.SelectedElement;
				// Only node values change SelectedElement. A null NewValue leaves SelectedElement
				// as it was but drops the tracked node.
				if (e.NewValue is TreeViewItemViewModel) this.data.SelectedElement = (e.NewValue as TreeViewItemViewModel).Element;
				if (e.NewValue == null) localSelectedTreeViewItem = null;
				// With no selected element, the tracked node is stored as computed and nothing is
				// refocused.
				if (this.data.SelectedElement == null)
				{
					this.m_selectedTreeViewItem = localSelectedTreeViewItem; this.isMouseDoubleClickLock = false;
					return;
				}

				if (localSelectedTreeViewItem != null)
				{
					// If the tree still selects the tracked node, this pass only gives the tree
					// keyboard focus.
					if (this.ProjectTreeView.SelectedItem == localSelectedTreeViewItem) this.ProjectTreeView.Focus();
					else
					{
						// The tree moved away from the tracked node, but the element did not
						// change. This happens when NewValue is not a node. The tracked node is
						// then selected again after the next layout pass.
						if (this.data.SelectedElement == prevElement)
						{
							// The handler unhooks itself before acting, so it runs for exactly one
							// LayoutUpdated.
							System.EventHandler _eventHandler = null;
							_eventHandler = (d, n) =>
							{
								this.ProjectTreeView.LayoutUpdated -= _eventHandler;
								localSelectedTreeViewItem.IsSelected = true;
							};
							this.ProjectTreeView.LayoutUpdated += _eventHandler;
						}
						else
							localSelectedTreeViewItem = e.NewValue as TreeViewItemViewModel;
					}
				}
				else
					localSelectedTreeViewItem = e.NewValue as TreeViewItemViewModel;

				// Records the node this pass settled on, which ProjectTreeView_MouseClick compares
				// against, and releases the lock.
				this.m_selectedTreeViewItem = localSelectedTreeViewItem; this.isMouseDoubleClickLock = false;
			}));
			
		}

		/// <summary>
		/// Each command handler below passes the tree's SelectedItem cast with as, so a missing or
		/// non-node selection arrives as null.
		/// </summary>
		private void newComponent_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.vm.NewComponent(ProjectTreeView.SelectedItem as TreeViewItemViewModel);
		}
		/// <summary>
		/// Public because it is the execute delegate of ToolBarCommands.NewPosition. The parameter
		/// is ignored.
		/// </summary>
		public void newPosition_Executed(object parameter)
		{
			this.vm.NewPosition(ProjectTreeView.SelectedItem as TreeViewItemViewModel);
		}
		private void delete_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.vm.Remove(ProjectTreeView.SelectedItem as TreeViewItemViewModel);
		}
		private void cut_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.vm.Cut(ProjectTreeView.SelectedItem as TreeViewItemViewModel);
		}
        /// <summary>
        /// Copy passes no node, unlike Cut.
        /// </summary>
        private void copy_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.vm.Copy();
        }
		private void insert_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.vm.Insert(ProjectTreeView.SelectedItem as TreeViewItemViewModel);
		}
		private void editItem_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			SetCurrentItemInEditMode();
        }
        /// <summary>
        /// Routes to the same test that the NewPosition command uses.
        /// </summary>
        private void newComponent_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = new_CanExecute(null);
        }

        /// <summary>
        /// True only when the tree exists, has items, and its first item is a node.
        /// </summary>
        public bool new_CanExecute(object parameter)
        {
            if (ProjectTreeView == null || ProjectTreeView.Items.Count == 0) return false;
            return ProjectTreeView.Items[0] is TreeViewItemViewModel;
        }
        /// <summary>
        /// Locks the root node Items[0] and its first child. When ProjectNodeVisibility is Visible,
        /// the root's second child is locked too. For example, with the project node shown,
        /// selecting project.Items[1] disables the command, but it is enabled once the node is
        /// hidden or collapsed.
        /// </summary>
        private void edit_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ProjectTreeView == null || ProjectTreeView.SelectedItem == null || ProjectTreeView.Items.Count == 0) e.CanExecute = false;
            else
            {
                var project = ProjectTreeView.Items[0] as TreeViewItemViewModel;
                var selectedItem = ProjectTreeView.SelectedItem as TreeViewItemViewModel;
                e.CanExecute = project != null && selectedItem != null && selectedItem != project && selectedItem != project.Items[0] && (this.ProjectNodeVisibility != System.Windows.Visibility.Visible || selectedItem != project.Items[1]);
            }
        }
        /// <summary>
        /// Enabled only while data exists and its CopyElement is set.
        /// </summary>
        private void insert_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.data != null && this.data.CopyElement != null;
		}
		/// <summary>
		/// Enabled only for a selected node whose IsEditable is true.
		/// </summary>
		private void editItem_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			var eventSource = ProjectTreeView.SelectedItem as TreeViewItemViewModel;
			e.CanExecute = eventSource != null && eventSource.IsEditable;
		}
        #endregion
        #region Drag Drop Event
        /// <summary>
        /// The shadow is moved and shown first, then hidden again if the spot is invalid.
        /// IsValidDropTarget also updates the target's insert-type feedback. A valid spot leaves
        /// e.Effects as it is.
        /// </summary>
        private void ProjectTreeView_DragOver(object sender, System.Windows.DragEventArgs e)
		{
			UpdateDragAdornerLocation();
			if (!IsValidDropTarget(e.OriginalSource as System.Windows.UIElement, e))
			{
				SetDragDropEffectsNone(e);
				if (null != adorner) adorner.Visibility = System.Windows.Visibility.Hidden;
			}
			e.Handled = true; // handle to avoid the tree drop event
		}

		/// <summary>
		/// Clears the insert-type feedback every time. e.Effects becomes None only when the element
		/// being left is not a valid target. The shadow is hidden either way.
		/// </summary>
		private void ProjectTreeView_DragLeave(object sender, System.Windows.DragEventArgs e)
		{
			SetDragDropEffectsNone(e, !IsValidDropTarget(e.OriginalSource as System.Windows.UIElement, e));
			if (null != adorner) adorner.Visibility = System.Windows.Visibility.Hidden;
			
			e.Handled = true; // handle to avoid the tree drop event
		}

		private void ProjectTreeView_DragEnter(object sender, System.Windows.DragEventArgs e)
		{
			if (!IsValidDropTarget(e.OriginalSource as System.Windows.UIElement, e)) 
			{
				SetDragDropEffectsNone(e);

				// The drag shadow is built once per drag from the selected item's container, on
				// the first enter over an invalid spot. RemoveAdorner clears it on mouse-up or
				// move. With no item selected there is nothing to show.
				if (null == clickSource && null != ProjectTreeView.SelectedItem)
				{
					clickSource = GetContainerFromItem((TreeViewItemViewModel)ProjectTreeView.SelectedItem);
					InitializeAdornerLayer(clickSource);
				}
			}

			// Repositions the shadow, whether it was just created or already existed.
			UpdateDragAdornerLocation();
			e.Handled = true; // handle to avoid the tree drop event
		}

		/// <summary>
		/// Effects start as None, so only an accepted target reports Move back to DoDragDrop. The
		/// actual move happens later, in MouseMove, after DoDragDrop returns.
		/// </summary>
		private void ProjectTreeView_Drop(object sender, System.Windows.DragEventArgs e)
		{
			e.Effects = System.Windows.DragDropEffects.None;
			e.Handled = true; // handle to avoid the tree drop event

			System.Windows.Controls.TreeViewItem container = GetNearestContainer(e.OriginalSource as System.Windows.UIElement);
			if (null != container)
			{
				TreeViewItemViewModel sourceItem = (TreeViewItemViewModel)e.Data.GetData(typeof(TreeViewItemViewModel));
				TreeViewItemViewModel targetItem = (TreeViewItemViewModel)container.Header;
				if (null != sourceItem && null != targetItem)
				{
					// Rejects an Insert into the component that already holds the source. For
					// example, dropping a child onto its own parent in the middle band is refused,
					// while the Before and After bands on that parent are accepted.
					if (!targetItem.Items.Contains(sourceItem) || targetItem.DragDropInsertType != EDragDropInsertType.Insert)
					{
						_targetItem = targetItem;
						e.Effects = System.Windows.DragDropEffects.Move;
					}
				}
			}
		}

		/// <summary>
		/// Clears the feedback with no event arguments to change, as moveItem needs.
		/// </summary>
		private void SetDragDropEffectsNone()
		{
			SetDragDropEffectsNone(null, true);
		}
		
		private void SetDragDropEffectsNone(System.Windows.DragEventArgs e)
		{
			SetDragDropEffectsNone(e, true);
		}

		/// <summary>
		/// Resets the tracked node's insert type to None and forgets the container. e.Effects is
		/// set to None only when there are arguments and isEffectsNone is true.
		/// </summary>
		private void SetDragDropEffectsNone(System.Windows.DragEventArgs e, bool isEffectsNone)
		{
			if (null != e && isEffectsNone) e.Effects = System.Windows.DragDropEffects.None;

			currentDragDropContainer = null;
			if (null != currentTreeViewItemViewModel)
			{
				currentTreeViewItemViewModel.DragDropInsertType = EDragDropInsertType.None;
				currentTreeViewItemViewModel = null;
			}
		}

		/// <summary>
		/// Releasing the button ends any drag shadow.
		/// </summary>
		private void ProjectTreeView_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			RemoveAdorner();
		}

		/// <summary>
		/// A drag starts only with the left button held, from a press on an item's text or image,
		/// once the pointer moves more than 2 pixels on either axis. For example, from (10,10) a
		/// move to (13,10) starts the drag, but a move to (12,11) does not.
		/// </summary>
		private void ProjectTreeView_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
			{
				if (!(e.OriginalSource is System.Windows.Controls.TextBlock) && !(e.OriginalSource is System.Windows.Controls.Image)) return; // do not drag a tree item

				System.Windows.Point currentPosition = e.GetPosition(ProjectTreeView);
				if ((System.Math.Abs(currentPosition.X - lastMouseDown.X) > 2.0) || ((System.Math.Abs(currentPosition.Y - lastMouseDown.Y) > 2.0)))
				{
					// The root node has no Parent and is never dragged. The node itself is the
					// drag data, which the drag handlers read back with
					// GetData(typeof(TreeViewItemViewModel)).
					TreeViewItemViewModel tempSelectedItem = (TreeViewItemViewModel)ProjectTreeView.SelectedItem;

					if (tempSelectedItem != null && tempSelectedItem.Parent != null)
					{
						System.Windows.Controls.TreeViewItem itemToDrag = GetContainerFromItem(tempSelectedItem);

						if (null != itemToDrag)
						{
							// DoDragDrop blocks until the drop ends. By then, Drop has set
							// _targetItem if it accepted the target.
							System.Windows.DragDropEffects finalDropEffect = System.Windows.DragDrop.DoDragDrop(itemToDrag, tempSelectedItem, System.Windows.DragDropEffects.Move);
							if (finalDropEffect == System.Windows.DragDropEffects.Move && _targetItem != null)
							{
								moveItem(tempSelectedItem, _targetItem);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks the Parent chain up from BaseNode and reports whether CompareNode appears above
		/// it. BaseNode itself is not compared. For a chain A&gt;B&gt;C, HasAncestor(C, A) is true
		/// but HasAncestor(A, A) is false.
		/// </summary>
		bool HasAncestor(TreeViewItemViewModel BaseNode, TreeViewItemViewModel CompareNode)
		{
			TreeViewItemViewModel parentNode = BaseNode.Parent;
			if (parentNode != null)
			{
				if (parentNode == CompareNode)
				{
					return true;
				}
				else return HasAncestor(parentNode, CompareNode);
			}
			else return false;
		}

		/// <summary>
		/// Moves the dragged node and its element together. A position target, or a component's
		/// Before or After band, places it as a sibling. A component's Insert band appends it as
		/// the last child. Any other case moves nothing and only clears state.
		/// </summary>
		void moveItem(TreeViewItemViewModel selectedItem, TreeViewItemViewModel targetItem)
		{
			RemoveAdorner();

			// A target lying under the dragged item aborts the move, which would otherwise create
			// a cycle.
			if (this.HasAncestor(targetItem, selectedItem))
			{
				SetDragDropEffectsNone();
				_targetItem = null; return;
			}

			// Only Before puts the node at the target's index. Every other insert type on a
			// position target places it after the target.
			if (targetItem.Element is StructurePosition || ((targetItem.Element is StructureComponent) && (targetItem.DragDropInsertType == EDragDropInsertType.Before || targetItem.DragDropInsertType == EDragDropInsertType.After)))
			{
				StructureComponent tempTargetItemParent = (targetItem.Element as StructureElement).Parent;
				StructureElement tempSelectedItem = selectedItem.Element as StructureElement;

				StructureComponent tempSourceItemParent = (selectedItem.Element as StructureElement).Parent;
				// The source is removed before the target's index is read. When both share a
				// parent, the index already reflects the shift. For example, with [A,B,C],
				// dropping A after C leaves [B,C], C has index 1, and A is inserted at 2, giving
				// [B,C,A].
				tempSourceItemParent.List.Remove(selectedItem.Element);
				selectedItem.Parent.Items.Remove(selectedItem);

				// The same index is used for the model list and the node list, so the two are
				// expected to hold the children in the same order.
				int index = targetItem.Parent.Items.IndexOf(targetItem);

				if (targetItem.DragDropInsertType == EDragDropInsertType.Before)
				{
					tempTargetItemParent.Insert(index, tempSelectedItem);
					targetItem.Parent.Items.Insert(index, selectedItem);
				}
				else
				{
					tempTargetItemParent.Insert((index + 1), tempSelectedItem);
					targetItem.Parent.Items.Insert((index + 1), selectedItem);
				}
				// The node now belongs to the target's parent.
				selectedItem.Parent = targetItem.Parent;
			}
			else if (targetItem.Element is StructureComponent && targetItem.DragDropInsertType == EDragDropInsertType.Insert)
			{
				// Insert appends at the end of both the component's model list and its node list.
				StructureComponent tempTargetItem = targetItem.Element as StructureComponent;
				StructureElement tempSelectedItem = selectedItem.Element as StructureElement;

				StructureComponent tempSourceItemParent = (selectedItem.Element as StructureElement).Parent;
				tempSourceItemParent.List.Remove(selectedItem.Element);
				tempTargetItem.Add(tempSelectedItem);

				selectedItem.Parent.Items.Remove(selectedItem);
				targetItem.Items.Add(selectedItem);
				selectedItem.Parent = targetItem;
			}

			// Clears the feedback and the recorded target so the next drag starts fresh.
			SetDragDropEffectsNone();
			_targetItem = null;
		}
		#endregion
		/// <summary>
		/// Builds a stack from the node up to the root, then descends from the tree with
		/// ContainerFromItem one level at a time. If any level has no generated container, for
		/// example under a collapsed parent, the loop stops and the result is null.
		/// </summary>
		System.Windows.Controls.TreeViewItem GetContainerFromItem(TreeViewItemViewModel item)
		{
			System.Collections.Generic.Stack<TreeViewItemViewModel> hierarchy = new System.Collections.Generic.Stack<TreeViewItemViewModel>();
			hierarchy.Push(item);
			TreeViewItemViewModel parent = item.Parent;
			while (null != parent)
			{
				hierarchy.Push(parent);
				parent = parent.Parent;
			}

			System.Windows.Controls.ItemsControl currentItem = ProjectTreeView;
			while (hierarchy.Count > 0 && null != currentItem)
			{
				TreeViewItemViewModel itemForLevel = hierarchy.Pop();
				currentItem = (System.Windows.Controls.ItemsControl)currentItem.ItemContainerGenerator.ContainerFromItem(itemForLevel);
			}

			return currentItem as System.Windows.Controls.TreeViewItem;
		}

		/// <summary>
		/// Returns the element itself if it is a TreeViewItem. Otherwise it walks visual parents
		/// until it finds one, and returns null if it runs out.
		/// </summary>
		System.Windows.Controls.TreeViewItem GetNearestContainer(System.Windows.UIElement element)
		{
			System.Windows.Controls.TreeViewItem container = element as System.Windows.Controls.TreeViewItem;
			while ((null == container) && null != element)
			{
				element = System.Windows.Media.VisualTreeHelper.GetParent(element) as System.Windows.UIElement;
				container = element as System.Windows.Controls.TreeViewItem;
			}
			return container;
		}

		/// <summary>
		/// A source is invalid if it is the root, the root's first child, or the second child while
		/// the project node is Visible. Targets have the same exclusions, and also cannot be the
		/// source, its direct child or any descendant. As a side effect, a valid target gets its
		/// DragDropInsertType set.
		/// </summary>
		bool IsValidDropTarget(System.Windows.UIElement target, System.Windows.DragEventArgs e)
		{
			if (null != target)
			{
				System.Windows.Controls.TreeViewItem container = GetNearestContainer(target);
				TreeViewItemViewModel sourceItem = (TreeViewItemViewModel)e.Data.GetData(typeof(TreeViewItemViewModel));
				if (sourceItem != vm.Items[0] && (sourceItem != vm.Items[0].Items[0]) && ((this.ProjectNodeVisibility != System.Windows.Visibility.Visible) || sourceItem != vm.Items[0].Items[1]) && (null != container))
				{
					TreeViewItemViewModel targetItem = (TreeViewItemViewModel)container.Header;
					

					bool isValidDropTarget = (targetItem != vm.Items[0]) && (targetItem != vm.Items[0].Items[0]) && ((ProjectNodeVisibility != System.Windows.Visibility.Visible) || targetItem != vm.Items[0].Items[1])
						&& (sourceItem != targetItem) && (targetItem.Parent != sourceItem)
						&& !HasAncestor(targetItem, sourceItem);
					System.Windows.FrameworkElement element = target as System.Windows.FrameworkElement;
					// This is the row height plus 2, and the ratios below split
					// it into bands. For a 16-pixel row the divisor is 18. A component gets Before
					// up to Y 6, Insert up to Y 12 and After up to Y 18. Other targets get Before
					// up to Y 9 and After up to Y 18. Beyond 18 no branch matches, and the
					// previous DragDropInsertType stays.
					double rowHeight = element.ActualHeight + 2;

					if (isValidDropTarget)
					{
						// store these values so the adorner can move around
						// and so we can set the DragDropInsertType property to show display feed back
						System.Windows.Point currentPosition = e.GetPosition(container);
						currentDragDropContainer = container;
						currentTreeViewItemViewModel = targetItem;
						// A component gets a middle Insert band, unless it already holds the
						// source. Positions, and the source's own parent, get only Before and
						// After.
						if (targetItem.Element is StructureComponent && !targetItem.Items.Contains(sourceItem))
						{
							if ((currentPosition.Y / rowHeight) <= (1.0 / 3.0))
							{
								targetItem.DragDropInsertType = EDragDropInsertType.Before;
							}
							else if ((currentPosition.Y / rowHeight) <= (2.0 / 3.0))
							{
								targetItem.DragDropInsertType = EDragDropInsertType.Insert;
							}
							else if ((currentPosition.Y / rowHeight) <= (1))
							{
								targetItem.DragDropInsertType = EDragDropInsertType.After;
							}
						}
						else
						{
							if ((currentPosition.Y / rowHeight) <= (1.0 / 2.0))
							{
								targetItem.DragDropInsertType = EDragDropInsertType.Before;
							}
							else if ((currentPosition.Y / rowHeight) <= (1))
							{
								targetItem.DragDropInsertType = EDragDropInsertType.After;
							}
						}
					}

					return isValidDropTarget;
				}
			}
			return false;
		}

		/// <summary>
		/// Works only when both the container and the shadow are set. It releases mouse capture and
		/// clears both fields, so the next DragEnter builds a fresh shadow.
		/// </summary>
		void RemoveAdorner()
		{
			if (null != clickSource && null != adorner)
			{
				System.Windows.Documents.AdornerLayer myAdornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(ProjectTreeView);
				myAdornerLayer.Remove(adorner);

				System.Windows.Input.Mouse.Capture(null);
				adorner = null;
				clickSource = null;
			}
		}

		void SetCurrentItemInEditMode()
		{
			// This local vm hides the view-model field of the same name.
			TreeViewItemViewModel vm = ProjectTreeView.SelectedItem as TreeViewItemViewModel;

			if (vm != null && vm.IsEditable)
			{
				vm.IsInEditMode = true;
			}
        }

		/// <summary>
		/// The box shown in edit mode takes the focus once it is laid out, with its text selected.
		/// </summary>
		private void ItemTextBox_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var textBox = (System.Windows.Controls.TextBox)sender;
			if ((bool)e.NewValue) textBox.Dispatcher.BeginInvoke((System.Action)(() => { textBox.Focus(); textBox.SelectAll(); }), System.Windows.Threading.DispatcherPriority.Input);
		}

		/// <summary>
		/// Return commits the edit.
		/// </summary>
		private void ItemTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return) EndEditMode((System.Windows.Controls.TextBox)sender);
		}

		/// <summary>
		/// Losing focus also commits. EndEditMode checks IsInEditMode, so a Return followed by the
		/// loss of focus writes the text only once.
		/// </summary>
		private void ItemTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			EndEditMode((System.Windows.Controls.TextBox)sender);
		}

		/// <summary>
		/// Writes the box's text to the node, which renames its element, and ends edit mode.
		/// </summary>
		void EndEditMode(System.Windows.Controls.TextBox textBox)
		{
			// The node comes from the box's DataContext, not from the tree selection.
			var item = textBox.DataContext as TreeViewItemViewModel;
			if (item != null && item.IsInEditMode)
			{
				item.Text = textBox.Text;
				item.IsInEditMode = false;
			}
		}

        /// <summary>
        /// Does nothing without a shadow. It also makes the shadow visible again after DragOver or
        /// DragLeave hid it.
        /// </summary>
        void UpdateDragAdornerLocation() 
		{
			if (null != adorner)
			{
				// this gets the mouse position relative to the treeview, so the adorner doesn't need to know anything about the whole adorning story
				System.Windows.Point currentPosition = MouseUtilities.GetMousePosition(ProjectTreeView);
				adorner.SetOffset(currentPosition.X, currentPosition.Y);
				adorner.Visibility = System.Windows.Visibility.Visible;
			}
		}

		/// <summary>
		/// Creates the shadow of itemToDrag over the tree and adds it to the tree's adorner layer.
		/// The shadow stays there until RemoveAdorner takes it out.
		/// </summary>
		System.Windows.Documents.AdornerLayer InitializeAdornerLayer(System.Windows.Controls.TreeViewItem itemToDrag)
		{
			// create the adorner
			adorner = new MoveItemAdorner(this.ProjectTreeView, itemToDrag);
			adorner.Opacity = dragAdornerOpacity;
			System.Windows.Documents.AdornerLayer myAdornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(ProjectTreeView);
			myAdornerLayer.Add(adorner);

			return myAdornerLayer;
		}
		#region Find
		/// <summary>
		/// Return runs the search with the box's text and then selects the next match at once.
		/// findNext_Executed does not use its arguments, so nulls are passed.
		/// </summary>
		private void FindTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				vm.find(this.FindTextBox.Text);
				findNext_Executed(null, null);
			}
		}

		/// <summary>
		/// Any edit to the text drops the previous search results.
		/// </summary>
		private void FindTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			vm.ClearFind();
		}

		/// <summary>
		/// The current node is deselected first, so that when the match is selected, the tree's
		/// selection moves to it.
		/// </summary>
		private void findNext_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			if (this.ProjectTreeView.SelectedItem != null) ((TreeViewItemViewModel)this.ProjectTreeView.SelectedItem).IsSelected = false;
			var foundItem = vm.NextFindItem();
			if (foundItem != null) foundItem.IsSelected = true;
		}

		/// <summary>
		/// With CountMatches at 3, this is enabled while FindIndex is below 2.
		/// </summary>
		private void findNext_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm != null && vm.FindIndex < vm.CountMatches - 1;
		}

		private void findPrevious_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			if (this.ProjectTreeView.SelectedItem != null) ((TreeViewItemViewModel)this.ProjectTreeView.SelectedItem).IsSelected = false;
			var foundItem = vm.PreviousFindItem();
			if (foundItem != null) foundItem.IsSelected = true;
		}

		/// <summary>
		/// Enabled while FindIndex is above 0.
		/// </summary>
		private void findPrevious_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = vm != null && vm.FindIndex > 0;
		}

		#endregion

		#region Language Change

		/// <summary>
		/// Kept in a field so that OnLanguageChangeCommandChanged removes the same delegate
		/// instance it added. The constructor fills it after InitializeComponent.
		/// </summary>
		private SellaVia.WPF.Controlls.LanguageChangeEventHandler m_languageChangedEventHandler = null;
                
		/// <summary>
		/// Runs for every value set, in code, in XAML or by a binding. The handler is detached from
		/// the old command, so a replaced command no longer notifies this control, and joined to
		/// the new one.
		/// </summary>
		private static void OnLanguageChangeCommandChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var view = d as ProjectExplorer;
			if (view == null) return;
			var oldCommand = e.OldValue as SellaVia.WPF.Controlls.ILanguageChangeCommand;
			if (oldCommand != null) oldCommand.Executed -= view.m_languageChangedEventHandler;
			var newCommand = e.NewValue as SellaVia.WPF.Controlls.ILanguageChangeCommand;
			if (newCommand != null) newCommand.Executed += view.m_languageChangedEventHandler;
		}

        public SellaVia.WPF.Controlls.ILanguageChangeCommand LanguageChangeCommand
        {
            get
            {
                return this.GetValue(LanguageChangeCommandProperty) as SellaVia.WPF.Controlls.ILanguageChangeCommand;
            }
            set
            {
                this.SetValue(LanguageChangeCommandProperty, value);
            }
        }

        /// <summary>
        /// The culture arguments are not read. The toolbar, the context menu and the control each
        /// get their DataContext set to null and back, so their bindings read fresh values, and
        /// then the view model updates itself.
        /// </summary>
        private void OnLanguageChanged(object sender, System.Globalization.CultureInfo newCulture, System.Globalization.CultureInfo oldCulture)
        {
			UpdateViewModel(this.TopToolBar);
            UpdateViewModel(this.ProjectTreeViewContextMenu);
            UpdateViewModel(this);

            vm.Update();
        }

        /// <summary>
        /// Assigning the same object again raises no change, so the null step is what makes
        /// dependent bindings refresh.
        /// </summary>
        private void UpdateViewModel(System.Windows.FrameworkElement element)
        {
            var dataContext = element.DataContext;
            element.DataContext = null;
            element.DataContext = dataContext;
        }

		#endregion

		#region Selected

		/// <summary>
		/// The node the selection handler last settled on. A single click enters edit mode only
		/// when the tree's selection is still this node.
		/// </summary>
		private TreeViewItemViewModel m_selectedTreeViewItem = null;

		/// <summary>
		/// On load, the same refresh as a language change runs once, with null cultures.
		/// </summary>
		private void ProjectExplorerControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			OnLanguageChanged(this, null, null);
		}

        #endregion

        #region FocusMode

        /// <summary>
        /// Set when the left press lands on an item's text or image. Only then does the matching
        /// mouse-up count as a click.
        /// </summary>
        bool isBeforeMouseLeftButtonDown = false;

		/// <summary>
		/// The sender of the last counted mouse-up. ProjectTreeView_MouseClick accepts the click if
		/// it is a TreeViewItem.
		/// </summary>
		object mouseLeftButtonUpSender = null;
        /// <summary>
        /// Records the press point for the drag threshold. Presses elsewhere on the tree are not
        /// counted.
        /// </summary>
        private void ProjectTreeView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.lastMouseDown = e.GetPosition(this.ProjectTreeView);
			var mouseDownItem = this.ProjectTreeView.InputHitTest(e.GetPosition(this.ProjectTreeView)) as System.Windows.UIElement;
			if (mouseDownItem is System.Windows.Controls.TextBlock || mouseDownItem is System.Windows.Controls.Image)
			{
				this.isBeforeMouseLeftButtonDown= true;
				// Only the flag reset is under the if. Clearing the sender runs on every
				// qualifying press. If the press also changes the selection, the deferred
				// selection handler sets the flag again afterwards, so that click does not start
				// editing.
				if (this.isSelectedItemChanged) this.isSelectedItemChanged = false; mouseLeftButtonUpSender = null;
			}
		}

		private void ProjectTreeView_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Stopping first makes each mouse-up restart the full 300 ms. For example, two
			// mouse-ups 200 ms apart reach the tick with a count of 2, which does nothing.
			this.clickWaiter.Stop();
			// A mouse-up without a qualifying press is ignored. A qualifying one consumes the
			// press flag.
			if (!isBeforeMouseLeftButtonDown) return; isBeforeMouseLeftButtonDown = false;
			this.mouseLeftButtonUpSender = sender;
			this.clickWaiter.Start();
			this.clickCount++;
		}

		private void ProjectTreeView_MouseClick()
		{
			// Clicks during the selection pass, or after a click that changed the selection, do
			// not start editing.
			if (this.isMouseDoubleClickLock || isSelectedItemChanged) return;

			var tree = this.ProjectTreeView;
			if (tree != null)
			{
				// Hit-testing again uses the pointer position at tick time, 300 ms after the
				// release, not where the button went up.
				var mouseDownItem = tree.InputHitTest(System.Windows.Input.Mouse.GetPosition(tree)) as System.Windows.UIElement;
				if (mouseDownItem is System.Windows.Controls.TextBlock || mouseDownItem is System.Windows.Controls.Image || mouseDownItem is System.Windows.Controls.Border || this.mouseLeftButtonUpSender is System.Windows.Controls.TreeViewItem)
				{
					if ((tree.SelectedItem is TreeViewItemViewModel) && ((tree.SelectedItem as TreeViewItemViewModel) == this.m_selectedTreeViewItem)) SetCurrentItemInEditMode();
				}
            }
		}

		private void TreeView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
		}

        #endregion

		/// <summary>
		/// 프로젝트 노드를 선택 상태로 만듭니다.
		/// </summary>
		public void SetSelectedNode_Project()
		{
            // Selects the root's first child, which edit_CanExecute and IsValidDropTarget always
            // lock.
            vm.Items[0].Items[0].IsSelected = true;
		}
		/// <summary>
		/// 위치 영역을 선택 상태로 만듭니다.
		/// </summary>
		public void SetSelectedNode_Position()
		{
			// Selects the root's second child, which is locked against editing and dragging only
			// while ProjectNodeVisibility is Visible.
			vm.Items[0].Items[1].IsSelected = true;
		}
	}
}
