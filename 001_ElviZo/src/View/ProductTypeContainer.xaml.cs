/*
 * Code-behind for the product-type container control; it only loads the layout defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElviZo.View
{
    /// <summary>
    /// Interaction logic for ProductTypeContainer.xaml
    /// </summary>
    public partial class ProductTypeContainer : UserControl
    {
        public ProductTypeContainer()
        {
            InitializeComponent();
        }
    }
}
