/*
 * Builds a small structure with a component holding two positions and a position at the root, then
 * shows it in a project explorer inside a window. A button above the explorer passes the files of
 * the folder named by the first command-line argument to the restoration dialog and shows the name
 * of the chosen file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SellaVia.Data.WPF.Example
{
    /// <summary>
    /// Hosts the project explorer over a small structure, and the restoration dialog for the
    /// files of the folder given on the command line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF windows and controls need a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var data = new StructureData();
            StructureComponent beam = data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            beam.AddPosition(new StructurePosition { Text = "Plate" });
            beam.AddPosition(new StructurePosition { Text = "Stiffener" });
            data.RootComponent.AddPosition(new StructurePosition { Text = "Bolt" });

            var chosen = new TextBlock { Margin = new Thickness(5, 0, 0, 0) };
            var restore = new Button { Content = "Restore" };
            restore.Click += (sender, e) =>
            {
                // With no argument the dialog gets an empty list, so the button also works without
                // a folder.
                List<FileInfo> files = args.Length > 0 ? new DirectoryInfo(args[0]).GetFiles().ToList() : new List<FileInfo>();
                FileInfo file = new Restoration.Restoration().GetRestorationFileInfo(files);
                // A null result means no file was chosen.
                chosen.Text = file != null ? file.Name : "No file was chosen.";
            };

            var bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(restore);
            bar.Children.Add(chosen);
            // The bar is docked at the top; the explorer, added last, fills the remaining space
            // because a DockPanel's last child fills by default.
            DockPanel.SetDock(bar, Dock.Top);
            var panel = new DockPanel();
            panel.Children.Add(bar);
            panel.Children.Add(new ProjectExplorer(data));

            new Application().Run(new Window { Title = "SellaVia.Data.WPF example", Width = 400, Height = 500, Content = panel });
        }
    }
}
