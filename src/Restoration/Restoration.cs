/*
 * Lets the user choose a file to restore by showing a modal dialog over the given list. It returns
 * the chosen file, or null when the list is empty or the dialog isn't confirmed.
 */
using System.Collections.Generic;
using System.IO;

namespace SellaVia.Data.WPF.Restoration
{
    public class Restoration
    {
        public FileInfo GetRestorationFileInfo(List<FileInfo> restorationFiles)
        {
            FileInfo fileInfo = null;  
            if(restorationFiles.Count > 0)
            {
                var restorationDialog = new RestorationDialog(restorationFiles);
                var dialogResult = restorationDialog.ShowDialog();
                // ShowDialog returns a nullable bool, so null and false both count as no selection
                // here.
                if (dialogResult.GetValueOrDefault() == true )
                {                    
                    fileInfo = restorationDialog.RestoreFile;                    
                }
            }
            return fileInfo;

        }
    }
}
