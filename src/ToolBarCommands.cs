using System.Linq;
using System.Windows.Input;
using System.Windows;

namespace SellaVia.Data.WPF
{
    /// <summary>
    /// Defines the Commands that can be used from a ToolBar.
    /// </summary>
    public static class ToolBarCommands
    {
        /// <summary>
        /// Raised by the <b>NewComponent</b> button or menu item.
        /// </summary>
        public static readonly RoutedUICommand NewComponent;

        /// <summary>
        /// Raised by the <b>Delete</b> button or menu item.
        /// </summary>
        public static readonly RoutedUICommand Delete;

        /// <summary>
        /// Raised by the <b>Cut</b> button or menu item.
        /// </summary>
        public static readonly RoutedUICommand Cut;

        /// <summary>
        /// Raised by the <b>Copy</b> button or menu item.
        /// </summary>
        public static readonly RoutedUICommand Copy;

        /// <summary>
        /// Raised by the <b>Paste</b> button or menu item.
        /// </summary>
        public static readonly RoutedUICommand Insert;


        /// <summary>
        /// Raised by the <b>Edit</b> button or menu item.
        /// </summary>
        public static readonly RoutedUICommand Edit;

        /// <summary>
        /// Gets the <see cref="ICommand"/> for creating a new position.
        /// </summary>
        public static ICommand NewPosition { get; internal set; }


        /// <summary>
        /// Raised by the <b>FindNext</b> button or menu item.
        /// </summary>
        public static readonly RoutedUICommand FindNext;


        /// <summary>
        /// Raised by the <b>FindPrevious</b> button or menu item.
        /// </summary>
        public static readonly RoutedUICommand FindPrevious;

        /// <summary>
        /// All commands are created once per application domain. NewPosition is not set here and
        /// stays null until code in this assembly assigns it.
        /// </summary>
        static ToolBarCommands()
        {
            NewComponent = new RoutedUICommand("NewComponent", "NewComponent", typeof(ToolBarCommands));
            Delete = new RoutedUICommand("Delete", "Delete", typeof(ToolBarCommands));
            Cut = new RoutedUICommand("Cut", "Cut", typeof(ToolBarCommands));
            Copy = new RoutedUICommand("Copy", "Copy", typeof(ToolBarCommands));
            // Insert is the Paste command. Its text and name are both Insert, which matches the
            // Insert icon.
            Insert = new RoutedUICommand("Insert", "Insert", typeof(ToolBarCommands));            

            Edit = new RoutedUICommand("Edit", "Edit", typeof(ToolBarCommands));
            // F2 reaches Edit only where a command binding for Edit is in scope of the focused
            // element.
            Edit.InputGestures.Add(new KeyGesture(Key.F2));

            FindNext = new RoutedUICommand("FindNext", "FindNext", typeof(ToolBarCommands));
            FindPrevious = new RoutedUICommand("FindPrevious", "FindPrevious", typeof(ToolBarCommands));
        }
    }
}
