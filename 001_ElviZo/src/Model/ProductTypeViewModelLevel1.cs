using DatabaseAccess;
using Structure;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ElviZo.Model
{
    /// <summary>
    /// This class is the ViewModel for the ProductType View of level 1
    /// </summary>
    class ProductTypeViewModelLevel1 : ProductTypeViewModel
    {
        #region -------------constructor -------------------

        public ProductTypeViewModelLevel1( DataAccess access, MainContentViewModel vModel, int lang )
        {
            this.LangId = lang;
            this.ViewModel = vModel;
            this.DataAccess = access;
            // No value, so every product type is found, one entry per group.
            this._content = GetContent( new SearchRow()
                {
                    ProductPart = SearchTableWorks.ProductParts.Application,
                    Category = SearchTableWorks.SearchCategories.ProductNumber
                } );
        }
        #endregion

        #region ---------------- methods --------------------

        /// <summary>
        /// This method gets the content for the ProductsType page
        /// </summary>
        protected sealed override List<Data.ProductType> GetContent( SearchRow searchRow )
        {
            ArticleSchema types = this.DataAccess.SearchTable.FindNextLevelElements( searchRow );
            List<Data.ProductType> productTypes = new List<Data.ProductType>();
            ImageSourceConverter imgConverter = new ImageSourceConverter();

            foreach ( SearchRow typeRow in types )
            {
                string value = typeRow.Value;
                Group group = this.DataAccess.GetGroup( typeRow.ParentID, LangId );

                // Product types whose group has no first picture are left out, as on level 2.
                if ( group.Picture1 != null )
                {
                    ImageSource img = ( ImageSource ) imgConverter.ConvertFrom( group.Picture1.BinaryContent );
                    productTypes.Add( new Data.ProductType( value, img, new RelayCommand( param => this.OpenNextPage( value ) ) ) );
                }
            }

            return productTypes.OrderBy( x => x.Name ).ToList();
        }

        /// <summary>
        /// This method opens a new page: ProductTypeView of level 2
        /// </summary>
        protected override void OpenNextPage( string value )
        {
            this.ViewModel.ProductTypeViewLevel2 = new ProductTypeViewModelLevel2( this.DataAccess, this.ViewModel, value, LangId );
            this.ViewModel.CurrentView = this.ViewModel.ProductTypeViewLevel2;
        }

        /// <summary>
        /// The first page has no page behind it
        /// </summary>
        protected override void Back()
        {
        }
        #endregion
    }
}
