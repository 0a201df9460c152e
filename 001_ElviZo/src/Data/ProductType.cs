using System.Windows.Input;
using System.Windows.Media;

namespace ElviZo.Data
{
    /// <summary>
    /// One entry of a product type page: a picture button that opens the next page
    /// </summary>
    public class ProductType
    {
        public ProductType( string name, ImageSource image, ICommand command )
        {
            Name = name;
            Image = image;
            Command = command;
        }

        public string Name { get; private set; }
        public ImageSource Image { get; private set; }
        public ICommand Command { get; private set; }
    }
}
