/*
 * Supplies a context menu's bindings: icon paths from the shared provider's toolbar list, and
 * localized captions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace SellaVia.Data.WPF
{
    internal class ContextMenuViewModel
    {
        public ContextMenuViewModel()
        {
        }

        public IList<String> ImageSources
        {
            get { return ImageSourceProvider.GetInstance().ToolBarImageSources; }
        }

        public string[] ImageText
        {
            get
            {
                // A new array is built on each read; its seven entries are in a fixed order,
                // against nine paths in ImageSources.
                return new string[]{
                    Properties.Resources.NewComponent,
                    Properties.Resources.NewPosition,
                    Properties.Resources.Edit,
                    Properties.Resources.Cut,
                    Properties.Resources.Copy,
                    Properties.Resources.Paste,
                    Properties.Resources.Delete};
            }
        }
    }
}
