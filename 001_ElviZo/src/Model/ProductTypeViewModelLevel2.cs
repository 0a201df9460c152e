/*
 * Second catalogue level: for one application value, it lists the product families as picture
 * tiles and opens the product page for the family the user picks. The constructor fills the
 * inherited fields and builds the tiles through GetContent. It also keeps a search table filtered
 * by the same row and hands it to each product page it opens, so that page searches only within
 * this application.
 */
using DatabaseAccess;
using ElviZo.Data;
using Structure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Media;

namespace ElviZo.Model
{
    /// <summary>
    /// This clas is the ViewModel for the ProductType View of level 2
    /// </summary>
    class ProductTypeViewModelLevel2 : ProductTypeViewModel
    {
        /// <summary>
        /// Search rows narrowed to this page's application; OpenNextPage passes it unchanged to
        /// each ProductViewModel it creates.
        /// </summary>
        SearchTable _filteredTable;

        #region -------------constructor -------------------

        /// <summary>
        /// value must contain a '-'. The title is the trimmed text between the first and second
        /// dash, so "12 - Downlights" gives "Downlights". LangId and DataAccess are assigned first
        /// because GetContent reads both.
        /// </summary>
        public ProductTypeViewModelLevel2( DataAccess access, MainContentViewModel vModel, string value, int lang )
        {
            this.LangId = lang;
            this.ViewModel = vModel;
            this.DataAccess = access;
            this._title = value.Split( '-' )[ 1 ].Trim();
            this._content = GetContent( new SearchRow()
                {
                    ProductPart = SearchTableWorks.ProductParts.Application,
                    Category = SearchTableWorks.SearchCategories.ProductNumber,
                    Value = value
                } );

            this._filteredTable = this.DataAccess.SearchTable.FilterSearchTable( new SearchRow()
                {
                    ProductPart = SearchTableWorks.ProductParts.Application,
                    Category = SearchTableWorks.SearchCategories.ProductNumber,
                    Value = value
                } );
        }
        #endregion

        #region ---------------- methods --------------------

        /// <summary>
        /// This method gets the content for the ProductsType page
        /// </summary>
        protected sealed override List<Data.ProductType> GetContent( SearchRow searchRow )
        {
            // Each family row's ParentID names the group whose first picture becomes the tile
            // image.
            ArticleSchema articles = this.DataAccess.SearchTable.FindFamilies( searchRow );
            List<Data.ProductType> productTypes = new List<Data.ProductType>();

            Group group;
            ImageSourceConverter imgConverter;
            ImageSource img;

            // Families whose group has no first picture are skipped and get no tile.
            foreach ( SearchRow articleRow in articles )
            {
                // name is declared inside the loop, so each tile's command captures its own family
                // name rather than the last one.
                string name = articleRow.Value;
                imgConverter = new ImageSourceConverter();
                group = this.DataAccess.GetGroup( articleRow.ParentID, LangId );

                if ( group.Picture1 != null )
                {
                    img = ( ImageSource ) imgConverter.ConvertFrom( group.Picture1.BinaryContent );
                    productTypes.Add( new Data.ProductType( name, img, new RelayCommand( param => this.OpenNextPage( name ) ) ) );
                }
            }

            // Tiles are sorted by name, whatever order the search returned them in.
            return productTypes.OrderBy( x => x.Name ).ToList();
        }

        /// <summary>
        /// This method opens a new page: ProductView
        /// </summary>
        /// <param name="value"></param>
        protected override void OpenNextPage( string value )
        {            
            // A new product page is created on every click and replaces the current view.
            this.ViewModel.CurrentView = new ProductViewModel( this.DataAccess, _filteredTable, this.ViewModel, value, LangId );
        }

        /// <summary>
        /// This method returns to the ProductTypeViewPage
        /// </summary>
        protected override void Back()
        {
            // Returns to the level-1 page held on the main view model instead of building a new
            // one.
            this.ViewModel.CurrentView = this.ViewModel.ProductTypeViewLevel1;
        }
        #endregion
    }
}
