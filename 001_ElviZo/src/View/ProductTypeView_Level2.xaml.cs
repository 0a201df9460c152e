/*
 * Code-behind for the level-2 product-type control; its constructor only loads the layout defined
 * in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ElviZo.Data;

namespace ElviZo.View
{
    /// <summary>
    /// Interaction logic for ProductTypeView_Level2.xaml
    /// </summary>
    public partial class ProductTypeViewLevel2 : UserControl
    {
        public ProductTypeViewLevel2()
        {
            InitializeComponent();
        }
    }
}
