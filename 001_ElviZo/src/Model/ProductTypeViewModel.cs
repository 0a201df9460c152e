/*
 * Shared base for the catalogue's product-type pages. It holds the localized button and label
 * texts, the logo, the back and update commands, and the page title and tile list that a view
 * binds to. Derived pages supply data and navigation through GetContent, OpenNextPage and Back.
 * They also set DataAccess, ViewModel, LangId, _title and _content in their own constructors,
 * which run after this one. The update command builds a quoted argument list and launches an
 * external updater program that sits beside the executing assembly.
 */
using Dial;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElviZo.Data;
using ElviZo.Localization;
using Structure;
using DatabaseAccess;


namespace ElviZo.Model
{
    /// <summary>
    /// This class is the base class for the ViewModels for the product type levels
    /// </summary>
    abstract class ProductTypeViewModel : ViewModelBase
    {
        /// <summary>
        /// Data source for derived pages; this class never reads it, so each derived constructor
        /// has to assign it before calling GetContent.
        /// </summary>
        protected DataAccess DataAccess;
        /// <summary>
        /// Derived constructors write this field directly, which skips the notification that the
        /// Title setter raises.
        /// </summary>
        protected string _title;
        private string _backButton;
        private string _updateButton;
        private string _products;

        /// <summary>
        /// Backing list for Content; derived constructors fill it directly, bypassing the Content
        /// setter and its notification.
        /// </summary>
        protected List<Data.ProductType> _content;
        
        private ICommand _back;
        private ICommand _update;
        
        private ImageSource _logo;

        /// <summary>
        /// Main view model; derived pages navigate by replacing its CurrentView.
        /// </summary>
        public MainContentViewModel ViewModel;
        /// <summary>
        /// Manufacturer segment that StartUpdater inserts into its folder paths and web addresses.
        /// </summary>
        private string _strManufName = "ElviZo";
        /// <summary>
        /// Full path of the catalogue database under the machine-wide application data folder;
        /// StartUpdater passes it as the database argument.
        /// </summary>
        private string defaultDataLocation;
        /// <summary>
        /// Language id of the catalogue; StartUpdater reads it only when the command runs, and
        /// derived pages pass it to data lookups and to the next page.
        /// </summary>
        protected int LangId;

        /// <summary>
        /// Contract for derived pages: GetContent builds the tile list for a search row,
        /// OpenNextPage navigates for a chosen tile's value, and Back runs through BackCommand.
        /// </summary>
        protected abstract List<Data.ProductType> GetContent( SearchRow searchRow );
        protected abstract void OpenNextPage( string value );
        protected abstract void Back();

        #region ------------- constructor -----------------

        /// <summary>
        /// Nothing here depends on the fields that derived constructors set later, because the
        /// commands call Back and StartUpdater only when they execute.
        /// </summary>
        public ProductTypeViewModel()
        {
            _backButton = CatalogueResource.BackButton;
            _updateButton = CatalogueResource.UpdateButton;
            _products = CatalogueResource.ProductsLabel;

            BackCommand = new RelayCommand( param => this.Back() );
            UpdateCommand = new RelayCommand( param => this.StartUpdater() );
            // BeginInit and EndInit bracket the UriSource assignment, so the bitmap loads once
            // with the URI already in place.
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            // Relative pack URI to logo_big.png compiled as a resource into the ElviZo assembly.
            img.UriSource = new Uri( "/ElviZo;component/logo_big.png", UriKind.Relative );
            img.EndInit();
            Logo = img;

            // Same location the product page uses for its database helper and photometry exporter.
            defaultDataLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DIALux Plugins\ElviZo\Catalogue.dxb");
        }

        #endregion

        #region ----------- web properties -----------

        /// <summary>
        /// Title, Content, the commands and Logo raise PropertyChanged on change; derived
        /// constructors write the title and content fields directly, before any listener can be
        /// attached.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set 
            {
                _title = value;
                RaisePropertyChanged( "Title" );
            }
        }
        public string Products
        {
            get { return _products; }
            set
            {
                _products = value;
                RaisePropertyChanged( "Products" );
            }
        }

        public List<Data.ProductType> Content
        {
            get { return _content; }
            set 
            {
                _content = value;
                this.RaisePropertyChanged( "Content" );
            }
        }

        /// <summary>
        /// These button texts raise no notification, so changing them after construction does not
        /// update a bound view.
        /// </summary>
        public string BackButton
        {
            get { return _backButton; }
            set { _backButton = value; }
        }
        public string UpdateButton
        {
            get { return _updateButton; }
            set { _updateButton = value; }
        }

        public ICommand BackCommand
        {
            get { return _back; }
            set 
            { 
                _back = value;
                RaisePropertyChanged( "BackCommand" );
            }
        }
        public ICommand UpdateCommand
        {
            get { return _update; }
            set 
            { 
                _update = value;
                RaisePropertyChanged( "UpdateCommand" );
            }
        }

        public ImageSource Logo
        {
            get { return _logo; }
            set 
            { 
                _logo = value;
                RaisePropertyChanged( "Logo" );
            }
        }
        #endregion

        #region -------------- methods ----------------

        /// <summary>
        /// Builds the updater command line as a sequence of double-quoted arguments, each followed
        /// by a space except the final timeout, then starts the updater from the Updater subfolder
        /// of the executing assembly's directory. The arguments carry no names, only their order,
        /// so inserting or removing one shifts every later argument. The first argument is the path
        /// of this assembly itself.
        /// </summary>
        private void StartUpdater()
        {
            // With LangId 7 the string starts with the quoted assembly path, then "7" twice, then
            // the quoted database path, followed by the updates folder, the two web files, the
            // empty version and the flags in the order below, ending with "4000".
            StringBuilder strCmd = new StringBuilder();
            // app path
            strCmd.AppendFormat(
                "\"{0}\" ",
                Assembly.GetExecutingAssembly().Location
                );

            // The language id, given twice as two arguments.
            strCmd.AppendFormat(
                "\"{0}\" \"{1}\" ",
                this.LangId,
                this.LangId
                );
            // database path
            strCmd.AppendFormat(
                "\"{0}\" ",
                defaultDataLocation
                );
            // update package path
            strCmd.AppendFormat(
                "\"{0}\" ",
                System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                string.Format( 
                "DIALux PlugIns\\{0}\\Updates",
                this._strManufName
                ) ) );
            // web info path
            strCmd.AppendFormat(
                "\"http://catalogue-updates.example/{0}/CatalogueUpdateInformation.bin\" ",
                this._strManufName
                );
            // web database path
            strCmd.AppendFormat(
                "\"http://catalogue-updates.example/{0}/CatalogueDatabaseUpdateIndex.bin\" ",
                this._strManufName
                );
            // current version
            strCmd.Append(
                "\"\" "
                );
            // re-registration necessary
            strCmd.Append( "\"3\" " );
            // display no messages
            strCmd.Append( "\"0\" " );
            // minimized
            strCmd.Append( "\"1\" " );
            // copy version output to clipboard
            strCmd.Append( "\"1\" " );
            // update errors logfile
            strCmd.AppendFormat(
                "\"{0}\" ",
                Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                String.Format( "DIALux PlugIns\\{0}\\Logs\\UpdateErrors.log",
                this._strManufName
                ) )
                );
            // don't show new version bin file in dialux
            strCmd.Append( "\"1\" " );
            // timeout
            strCmd.Append( "\"4000\"" );
            // get the path to the updater
            string strUpdaterPath = System.IO.Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().Location );

            // start it
            Processing.StartProcess(
                System.IO.Path.Combine(
                strUpdaterPath
                , @"Updater\CatalogueUpdater.exe"
                ),
                System.Diagnostics.ProcessWindowStyle.Normal,
                strCmd.ToString(),
                false );
        }

        #endregion
    }
}
