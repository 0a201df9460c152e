/*
 * Code-behind for the product page control; its constructor only loads the layout defined in its
 * XAML file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace ElviZo.View
{
    /// <summary>
    /// Interaction logic for ProductView.xaml
    /// </summary>
    public partial class ProductView : UserControl
    {
        #region

        public ProductView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
