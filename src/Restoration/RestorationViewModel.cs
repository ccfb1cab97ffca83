/*
 * Binding source for the restoration dialog: localized captions read from project resources, the
 * observable list of restoration files and the currently selected file.
 */
using System.Collections.ObjectModel;
using System.IO;
using SellaVia.Data.WPF.Properties;

namespace SellaVia.Data.WPF.Restoration
{
    internal class RestorationViewModel
    {
        private ObservableCollection<FileInfo> _restorationFiles = new ObservableCollection<FileInfo>();
        public string Title
        {
            get { return Resources.RestorationDialogTitle; }       
        }

        public string RestoreDescription
        {
            get { return Resources.Restore; }
        }

        public string DeleteDescription
        {
            get { return Resources.Delete; }
        }

        public string DeleteAllDescription
        {
            get { return Resources.DeleteAll; }
        }

        public string CloseDescription
        {
            get { return Resources.Close; }
        }

        /// <summary>
        /// Adds, removes and clears on this collection notify bound lists; assigning a new
        /// collection through the setter raises no notification.
        /// </summary>
        public ObservableCollection<FileInfo> RestorationFiles
        {
            get { return _restorationFiles; }
            set { _restorationFiles = value; }
        }

        /// <summary>
        /// Set by the dialog's selection handler; read by Load and Delete.
        /// </summary>
        public FileInfo CurrentItem { get; set; }
    }
}
