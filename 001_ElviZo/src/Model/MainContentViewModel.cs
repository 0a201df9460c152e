using DatabaseAccess;

namespace ElviZo.Model
{
    /// <summary>
    /// This class is the ViewModel for the ProductTypeContainer: it holds the page shown and the
    /// product type pages to return to
    /// </summary>
    class MainContentViewModel : ViewModelBase
    {
        private ViewModelBase _currentView;

        #region ------------- constructor -----------------

        public MainContentViewModel( DataAccess access, int lang )
        {
            ProductTypeViewLevel1 = new ProductTypeViewModelLevel1( access, this, lang );
            CurrentView = ProductTypeViewLevel1;
        }

        #endregion

        #region ----------- web properties -----------

        public ViewModelBase CurrentView
        {
            get { return _currentView; }
            set
            {
                _currentView = value;
                RaisePropertyChanged( "CurrentView" );
            }
        }

        public ProductTypeViewModel ProductTypeViewLevel1 { get; set; }
        public ProductTypeViewModel ProductTypeViewLevel2 { get; set; }

        #endregion
    }
}
