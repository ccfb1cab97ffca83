/*
 * Modal window that lists candidate restoration files, lets the user delete one or all of them
 * from disk and from the list, and hands back the selected file when Load is pressed. The list
 * view's selection is mirrored into the view model's CurrentItem, which Load and Delete both read.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SellaVia.Data.WPF.Restoration
{

    /// <summary>
    /// Interaction logic for RestorationDialog.xaml
    /// </summary>
    public partial class RestorationDialog : Window
    {
        private RestorationViewModel _viewModel;


        public FileInfo RestoreFile { get; private set; }



        /// <summary>
        /// The caller's files are copied into the view model's own collection, so removals here
        /// don't touch the caller's list.
        /// </summary>
        public RestorationDialog(List<FileInfo> restorationFiles)
        {
            InitializeComponent();
            _viewModel = new RestorationViewModel();
            foreach (var restorationFile in restorationFiles)
                _viewModel.RestorationFiles.Add(restorationFile);
            DataContext = _viewModel;
        }

        private void bnDelete_Click(object sender, RoutedEventArgs e)
        {

            // The file is deleted on disk first, then dropped from the bound collection so the
            // list view updates.
            if (_viewModel.CurrentItem != null)
                _viewModel.CurrentItem.Delete();
            if (lvRestorationFiles != null && lvRestorationFiles.SelectedItem != null)
                _viewModel.RestorationFiles.Remove((FileInfo)lvRestorationFiles.SelectedItem);
            if (lvRestorationFiles.Items.Count > -1)
                lvRestorationFiles.SelectedIndex = 0;
            
        }

        private void bnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var restorationFile in _viewModel.RestorationFiles)
                restorationFile.Delete();
            // Clearing after the loop, not inside it, keeps the collection unchanged while it is
            // enumerated.
            _viewModel.RestorationFiles.Clear();
        }

        private void bnClose_Click(object sender, RoutedEventArgs e)
        {
            // The caller accepts only a true result, so closing here yields no file.
            DialogResult = null;
            Close();
        }

        private void bnLoad_Click(object sender, RoutedEventArgs e)
        {

            // With nothing selected, CurrentItem is null and the caller gets null despite a true
            // result.
            RestoreFile = _viewModel.CurrentItem;
            DialogResult = true;
            Close();
        }

        private void lvRestorationFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem becomes null when the selection is cleared, and CurrentItem follows it.
            _viewModel.CurrentItem = (FileInfo)lvRestorationFiles.SelectedItem;
        }
    }
}
