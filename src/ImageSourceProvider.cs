/*
 * Holds two lists of pack-URI paths to images embedded in this assembly, one for toolbar buttons
 * and one for tree nodes. Callers reach a shared instance through GetInstance, which creates it
 * lazily under a static mutex so that concurrent first calls get one object. The constructor fills
 * both lists, and the properties expose them read-write, so assigning a list replaces it for every
 * later reader of that instance.
 */
using System.Collections.Generic;
using System.Threading;

namespace SellaVia.Data.WPF
{
    internal class ImageSourceProvider
    {
        private IList<string> toolBarImageSources;
        private IList<string> treeViewImageSources;

        /// <summary>
        /// Lock, check, create, then release in a finally block so that the mutex is freed even if
        /// the constructor throws. The field read after release is stable because this method
        /// assigns it only while it is still null.
        /// </summary>
        public static ImageSourceProvider GetInstance()
        {
            locMutex.WaitOne();
            try
            {
                if (locImageSourceProvider == null)
                {
                    locImageSourceProvider = new ImageSourceProvider();
                }
            }
            finally
            {
                locMutex.ReleaseMutex();
            }
            return locImageSourceProvider;
        }

        public ImageSourceProvider()
        {
            toolBarImageSources = new List<string>();
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/NewComponent.ico");
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/NewPosition.ico");
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Delete.ico");
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Cut.ico");
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Copy.ico");
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Insert.ico");
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Edit.ico");
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Edit_UndoHS.png");
            toolBarImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Edit_RedoHS.png");

            treeViewImageSources = new List<string>();
            // Tree nodes pick images from this list by index, as ProjectExplorerViewModel passes
            // them: 0 folder, 1 project, 2 positions, 3 and 4 component normal and selected, 5 and
            // 6 position normal and selected. Reordering entries changes which image each node
            // shows.
            treeViewImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Folder_open.ico");
            treeViewImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Project.ico");
            treeViewImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Positions.ico");
            treeViewImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Component.ico");
            treeViewImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Component_Select.ico");
            treeViewImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Position.ico");
            treeViewImageSources.Add(@"/SellaVia.Data.WPF;component/Images/Position_Select.ico");
        }

        public IList<string> ToolBarImageSources
        {
            get { return toolBarImageSources; }
            set { toolBarImageSources = value; }
        }

        public IList<string> TreeViewImageSources
        {
            get { return treeViewImageSources; }
            set { treeViewImageSources = value; }
        }

        private static ImageSourceProvider locImageSourceProvider = null;

        /// <summary>
        /// Unnamed, so it serializes only threads of this process.
        /// </summary>
        private static Mutex locMutex = new Mutex();

    }
}
