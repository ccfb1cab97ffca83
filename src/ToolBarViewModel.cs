using System;
using System.Collections.Generic;
using System.Windows;

namespace SellaVia.Data.WPF
{
    /// <summary>
    /// ViewModel for ToolBar. Provides the icon sources and
    /// the tool tips of the ToolBar buttons.
    /// </summary>
    internal class ToolBarViewModel
    {
        #region Construction
        /// <summary>
        /// Carries no state; each property reads shared data or builds fresh values.
        /// </summary>
        public ToolBarViewModel()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets icon source list
        /// </summary>
        public IList<String> ImageSources
        {
            get { return ImageSourceProvider.GetInstance().ToolBarImageSources; }
        }        

        /// <summary>
        /// Gets the ToolTips of the Toolbar Buttons
        /// </summary>
        public string[] ToolTipText
        {
            get
            {
                // A new array is built on each read. Consumers pair entries with buttons by
                // position.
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
        #endregion // Properties
    }
}
