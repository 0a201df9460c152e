/*
 * View model for a single product page. It lists every article of the chosen family and shows the
 * selected article's description, pictures and light distribution curve. It offers datasheet
 * opening, photometry export and hand-over of the article through a database-support helper.
 * Selecting an article sets Current, and the class's own PropertyChanged handler turns that into a
 * call to LoadArticle. LoadArticle refreshes the display properties and records the article id in
 * _currentArticle, which the commands read. A dispatcher timer polls the process list every 100 ms
 * to keep DialuxRunning current until Back stops it.
 */
using Microsoft.Win32;
using PhotometryExport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Structure;
using ElviZo.Data;
using ElviZo.Localization;
using DatabaseAccess;
using System.Windows.Input;


namespace ElviZo.Model
{
    /// <summary>
    /// This class is the ViewModel for the product sub page
    /// </summary>
    partial class ProductViewModel : ViewModelBase      
    {
        #region ---------- attributes -----------

        /// <summary>
        /// Manufacturer name handed to the photometry exporter.
        /// </summary>
        private string _strManufName = "ElviZo";
        private DataAccess dataAccess;
        /// <summary>
        /// Built in the constructor from the database path; SendToDialux hands the current article
        /// to it.
        /// </summary>
        NewDatabaseSupport.NewDbSupporter newDbSupporter;
        private string defaultDataLocation;
        private int langId;

        public MainContentViewModel ViewModel;
        /// <summary>
        /// Created and started in the constructor; in this class only Back stops it.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// The exporter and the folder browser are created on the first export and reused
        /// afterwards, so the browser keeps its folder and format choices between exports.
        /// </summary>
        private PhotometryExporter _photometryExporter;
        private PhotometricFolderBrowser _photometricFolderBrowser;

        /// <summary>
        /// Last folder confirmed in the export dialog; it stays empty until the first confirmed
        /// export and then becomes the dialog's start folder.
        /// </summary>
        private string _ldtTempPath = string.Empty;

        private string _dialuxButton;
        private string _datasheetButton;
        private string _sketchButton;
        private string _backButton;
        private string _exportButton;

        private string _productName;
        private string _productText;
        private Product _current;
        private FlowDocument _formattedProductText;
        /// <summary>
        /// Node id of the article loaded last; it is 0 until the first load, and the datasheet,
        /// export, hand-over and availability checks all read it.
        /// </summary>
        private int _currentArticle;

        private ImageSource _productLdc;                            // ldc = light distribution curve
        /// <summary>
        /// Holds ProductPicture, ProductPicture2 or ProductLdc, and SwitchImage tells them apart by
        /// reference.
        /// </summary>
        private ImageSource _currentPicture;
        private ImageSource _productPicture;
        private ImageSource _productPicture2;

        /// <summary>
        /// Filled only by GetAllArticles; its setter raises no notification.
        /// </summary>
        private ICollection<Product> _productList;

        private ICommand _sendToDialux;
        private ICommand _getDatasheet;
        private ICommand _switchImage;
        private ICommand _back;
        private ICommand _export;
        private ICommand _showLdc;

        private bool _datasheetAvailable;
        private bool _additionalPictureAvailable;
        /// <summary>
        /// Rewritten by the timer on every tick.
        /// </summary>
        private bool _dialuxRunning;

        /// <summary>
        /// Search rows already narrowed by the previous page; GetAllArticles searches only these.
        /// </summary>
        private SearchTable _filteredSearchTable;

        #endregion

        #region ------------ constructor ------------

        /// <summary>
        /// dataAccess, _filteredSearchTable and the PropertyChanged subscription are all set before
        /// GetAllArticles runs. GetAllArticles sets Current, and that notification is what loads
        /// the first article.
        /// </summary>
        public ProductViewModel(DataAccess access, SearchTable searchTable, MainContentViewModel vModel, string value, int lang)
        {
            langId = lang;
            ViewModel = vModel;
            dataAccess = access;
            _filteredSearchTable = searchTable;

            // labels and button texts
            _dialuxButton = ElviZo.Localization.CatalogueResource.DialuxButton;
            _datasheetButton = CatalogueResource.DatasheetButton;
            _sketchButton = CatalogueResource.SketchButton;
            _backButton = CatalogueResource.BackButton;
            _exportButton = CatalogueResource.ExportButton;

            // commands
            SendToDialuxCommand = new RelayCommand( param => this.SendToDialux() );
            SwitchImageCommand = new RelayCommand( param => this.SwitchImage() );
            GetDatasheetCommand = new RelayCommand( param => this.GetDatasheet() );
            BackCommand = new RelayCommand( param => this.Back() );
            ExportCommand = new RelayCommand( param => this.Export() );
            ShowLdcCommand = new RelayCommand( param => this.ShowLdc() );

            // Same path that ProductTypeViewModel builds; the database helper and the exporter
            // both open it.
            defaultDataLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DIALux Plugins\ElviZo\Catalogue.dxb");
            newDbSupporter = new NewDatabaseSupport.NewDbSupporter(defaultDataLocation, string.Empty, CatalogueResource.profile);
            // The class listens to its own notifications; see OnPropertyChanged.
            PropertyChanged += OnPropertyChanged;

            // the timer provides the means to check if dialux is running
            timer = new DispatcherTimer();
            // A DispatcherTimer raises Tick on the dispatcher thread, so the handler can set the
            // bound property directly.
            timer.Tick += CheckDialuxRunning;
            timer.Interval = new TimeSpan( 0, 0, 0, 0, 100 );   // interval roughly every
                                                                // 100 milliseconds
            timer.Start();

            // fill the products comboBox with all available ldcs
            GetAllArticles( value );
        }
        #endregion

        #region ----------- web properties -----------------

        public string DialuxButton
        {
            get { return _dialuxButton; }
            set { _dialuxButton = value; }
        }
        public string DatasheetButton
        {
            get { return _datasheetButton; }
            set { _datasheetButton = value; }
        }
        /// <summary>
        /// Unlike the other button texts, this one notifies, because SwitchImage and LoadArticle
        /// change it while the page is shown.
        /// </summary>
        public string SketchButton
        {
            get { return _sketchButton; }
            set 
            {
                _sketchButton = value;
                RaisePropertyChanged("SketchButton");
            }
        }
        public string BackButton
        {
            get { return _backButton; }
            set { _backButton = value; }
        }
        public string ExportButton
        {
            get { return _exportButton; }
            set { _exportButton = value; }
        }

        public string ProductName
        {
            get { return _productName; }
            set 
            {
                _productName = value;
                RaisePropertyChanged("ProductName");
            }
        }
        public string ProductText
        {
            get { return _productText; }
            set 
            {
                _productText = value;
                RaisePropertyChanged("ProductText");
            }
        }
        /// <summary>
        /// LoadArticle assigns the document that FormatDescriptionText returns.
        /// </summary>
        public FlowDocument FormattedProductText
        {
            get { return _formattedProductText; }
            set 
            {
                _formattedProductText = value;
                RaisePropertyChanged("FormattedProductText");
            }
        }
        public ImageSource ProductLdc
        {
            get { return _productLdc; }
            set 
            {
                _productLdc = value;
                RaisePropertyChanged( "ProductLdc" );
            }
        }
        public ImageSource CurrentPicture
        {
            get { return _currentPicture; }
            set 
            {
                _currentPicture = value;
                RaisePropertyChanged( "CurrentPicture" );
            }
        }
        public ImageSource ProductPicture
        {
            get { return _productPicture; }
            set 
            {
                _productPicture = value;
                RaisePropertyChanged( "ProductPicture" );
            }
        }
        public ImageSource ProductPicture2
        {
            get { return _productPicture2; }
            set 
            {
                _productPicture2 = value;
                RaisePropertyChanged( "ProductPicture2" );
            }
        }

        public ICollection<Product> ProductList
        {
            get { return _productList; }
            set { _productList = value; }
        }

        public ICommand SendToDialuxCommand
        {
            get { return _sendToDialux; }
            set
            {
                _sendToDialux = value;
                RaisePropertyChanged( "SendToDialuxCommand" );
            }
        }
        public ICommand GetDatasheetCommand
        {
            get { return _getDatasheet; }
            set
            {
                _getDatasheet = value;
                RaisePropertyChanged( "GetDatasheetCommand" );
            }
        }
        public ICommand SwitchImageCommand
        {
            get { return _switchImage; }
            set
            {
                _switchImage = value;
                RaisePropertyChanged( "SwitchImageCommand" );
            }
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
        public ICommand ExportCommand
        {
            get { return _export; }
            set
            {
                _export = value;
                RaisePropertyChanged( "ExportCommand" );
            }
        }
        public ICommand ShowLdcCommand
        {
            get { return _showLdc; }
            set
            {
                _showLdc = value;
                RaisePropertyChanged( "ShowLdcCommand" );
            }
        }

        /// <summary>
        /// DatasheetAvailable and AdditionalPictureAvailable are recomputed by
        /// CheckAdditionalInformations on every article load.
        /// </summary>
        public bool DatasheetAvailable
        {
            get { return _datasheetAvailable; }
            set 
            {
                _datasheetAvailable = value;
                RaisePropertyChanged( "DatasheetAvailable" );
            }
        }
        public bool AdditionalPictureAvailable
        {
            get { return _additionalPictureAvailable; }
            set
            {
                _additionalPictureAvailable = value;
                RaisePropertyChanged( "AdditionalPictureAvailable" );
            }
        }
        public bool DialuxRunning
        {
            get { return _dialuxRunning; }
            set 
            {
                _dialuxRunning = value;
                RaisePropertyChanged( "DialuxRunning" );
            }
        }
        /// <summary>
        /// Setting this reloads the article through OnPropertyChanged, which reads
        /// Current.ArticleNodeId, so it needs a non-null product.
        /// </summary>
        public Product Current
        {
            get { return _current; }
            set 
            {
                _current = value;
                RaisePropertyChanged("Current");                
            }
        }
        #endregion

        #region ------------- event handling ---------------

        /// <summary>
        /// This event handler loads the article whenever the current product changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPropertyChanged( object sender, PropertyChangedEventArgs args )
        {
            // Only Current triggers work; the notifications LoadArticle raises itself are ignored,
            // so loading does not recurse.
            if ( args.PropertyName.Equals( "Current" ) )
            {
                // load the selected article
                LoadArticle( Current.ArticleNodeId );
            }
        }
        #endregion

        #region --------- setter/getter methods -----------

        /// <summary>
        /// This method gets the content for the productsComboBox
        /// (represents all articles which belong to a certain product comination)
        /// </summary>
        public void GetAllArticles( string value )
        {
            // value is matched against article-node rows of the filtered table. Each returned row
            // becomes one list entry holding its name and node id, with an empty third argument.
            ArticleSchema articles = _filteredSearchTable.FindProductsInFamily( new SearchRow()
                {
                    ProductPart = SearchTableWorks.ProductParts.ArticleNode,
                    Category = SearchTableWorks.SearchCategories.ProductNumber,
                    Value = value
                } );

            ObservableCollection<Product> products = new ObservableCollection<Product>();
            string name;
            int id;

            foreach ( SearchRow articleRow in articles )
            {
                id = articleRow.ArticleNodeID;
                name = articleRow.Value;
                products.Add( new Product( name, id, "" ) );
            }

            // The list is assigned before Current, so the selected article is already in it when
            // loading starts.
            ProductList = products;

            // With no matching rows, Current stays unset, LoadArticle never runs and the display
            // properties keep their defaults.
            if ( ProductList.Count > 0 )
                Current = ProductList.First();
        }

        /// <summary>
        /// This method loads an article via its node id and displays it
        /// </summary>
        /// <param name="nodeId">Article node id</param>
        public void LoadArticle( int nodeId )
        {
            // Resets the picture-toggle label, because the first product picture is shown again
            // below.
            SketchButton = CatalogueResource.SketchButton;
            ImageSourceConverter imgConverter = new ImageSourceConverter();

            // create and display formatted prodcut description:
            int ldcId = dataAccess.SearchTable.GetLdcId( nodeId );
            // The name comes from Current rather than from nodeId, so this relies on Current being
            // the article whose id was passed, as OnPropertyChanged ensures.
            ProductName = this.Current.ArticleName;
            string descriptionText = dataAccess.SearchTable.GetDescriptionText( nodeId );
            // The description becomes a FlowDocument; see FormatDescriptionText.
            FormattedProductText = this.FormatDescriptionText( descriptionText );

            // get the corresponding product ldc
            // An article without a light distribution (id 0) shows none.
            ProductLdc = ldcId > 0 ? ( ImageSource ) imgConverter.ConvertFrom( dataAccess.GetLightDist( ldcId, 138 ) ) : null;

            #region (product pictures)
            // Both pictures are cleared first, so an article without pictures does not keep the
            // previous article's images; an id of 0 means no picture.
            ProductPicture = null;
            // create and display product picure
            int imgId = dataAccess.SearchTable.GetProductPicture( nodeId );

            if ( imgId > 0 )
                ProductPicture = ( ImageSource ) imgConverter.ConvertFrom( dataAccess.GetFile( imgId ).BinaryContent );

            // If no second picture is found, SwitchImage later does nothing.
            ProductPicture2 = null;
            // create and display second product picture
            imgId = dataAccess.SearchTable.GetAdditionalPicture( nodeId );

            if ( imgId > 0 )
                ProductPicture2 = ( ImageSource ) imgConverter.ConvertFrom( dataAccess.GetFile( imgId ).BinaryContent );

            // The first picture always shows after a load; if it is null, the picture area stays
            // empty even when a second picture exists.
            CurrentPicture = ProductPicture;
            #endregion

            // save the current article node id
            this._currentArticle = nodeId;

            // _currentArticle is set just above because CheckAdditionalInformations reads that
            // field instead of taking nodeId.
            this.CheckAdditionalInformations();
        }

        #endregion

        #region -------------- methods ------------------

        /// <summary>
        /// This method switches the product picture
        /// </summary>
        public void SwitchImage()
        {
            // Without a second picture, both the image and the label stay as they are.
            if ( ProductPicture2 == null )
                return;

            // This compares references. While the curve from ShowLdc is displayed this is false,
            // so the next switch returns to the first picture.
            if ( CurrentPicture == ProductPicture )
            {
                CurrentPicture = ProductPicture2;
                SketchButton = CatalogueResource.SketchButton2;
            }
            else
            {
                CurrentPicture = ProductPicture;
                SketchButton = CatalogueResource.SketchButton;
            }
        }

        /// <summary>
        /// This method shows the light distribution curve of the current article in the picture area
        /// </summary>
        public void ShowLdc()
        {
            // SketchButton is left unchanged here.
            CurrentPicture = ProductLdc;
        }

        /// <summary>
        /// Writes the current article's PDF to the temp folder and starts it. If starting throws,
        /// the user is offered a save dialog instead. A null file from the lookup ends the method
        /// without any message.
        /// </summary>
        public void GetDatasheet()
        {
            int pdfId = dataAccess.SearchTable.GetAdditionalPdf( _currentArticle );
            Structure.File file = dataAccess.GetFile( pdfId );

            if ( file != null )
            {
                // The first target is the file's own name in the temp folder, for example
                // Sheet.pdf.
                string tmpPath = Path.Combine( Path.GetTempPath(), file.FileName );
                string fileName = file.FileName;
                string fileNameWE = Path.GetFileNameWithoutExtension( fileName );
                string ex = Path.GetExtension( fileName );

                // try to delete temp pdf
                try
                {
                    // A failed delete is swallowed; the loop below then looks for a name that is
                    // free.
                    System.IO.File.Delete( tmpPath );
                }
                catch ( Exception )
                {
                }

                // Counter for numbered names. Sheet.pdf is followed by Sheet (1).pdf, Sheet
                // (2).pdf and so on, until a name either does not exist or could be deleted.
                int count = 0;
                // if a file with the same path already exists give it another name
                while ( System.IO.File.Exists( tmpPath ) )
                {
                    // The format puts the counter between the base name and the extension, so
                    // Sheet.pdf with count 2 becomes Sheet (2).pdf.
                    fileName = string.Format( "{1} ({0}){2}", ++count, fileNameWE, ex );
                    tmpPath = Path.Combine( Path.GetTempPath(), fileName );

                    try
                    {
                        System.IO.File.Delete( tmpPath );
                    }
                    catch ( Exception )
                    {
                        // if there's a still open pdf that has this name we got to
                        // create another name
                    }
                }

                // Writes the PDF bytes to the first free path the loop found.
                Structure.Helper.Bytes2File( file.BinaryContent, tmpPath );

                try
                {
                    // Only the document path is set, so the program that opens it depends on the
                    // system's handling of that file type. Any exception here goes to the save
                    // fallback.
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = tmpPath;
                    // The using block disposes only the Process object after Start; the program it
                    // started keeps running.
                    using ( Process process = new Process { StartInfo = psi } )
                        process.Start();
                }
                catch ( Exception )
                {
                    // Fallback that offers the same bytes through a save dialog.
                    SavePdf( file );
                }
            }
        }

        /// <summary>
        /// This method saves the selected pdf using a save file dialog
        /// </summary>
        /// <param name="file">Pdf to save</param>
        public void SavePdf( Structure.File file )
        {
            // The dialog proposes the stored file name with .pdf as the default extension.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = file.FileName;
            dlg.DefaultExt = ".pdf";

            // ShowDialog returns a nullable bool, so comparing with true treats a cancel and a
            // closed dialog alike, and nothing is written.
            if ( dlg.ShowDialog() == true )
            {
                string fileName = dlg.FileName;
                Structure.Helper.Bytes2File( file.BinaryContent, fileName );
            }
        }

        /// <summary>
        /// This method smoothes out formatting for the description text
        /// </summary>
        /// <param name="descriptionText">formats the description text into a FlowDocument</param>
        public FlowDocument FormatDescriptionText(string descriptionText)
        {
            // ###### adaption according to special characters (XML)  ######
            descriptionText = descriptionText.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

            // Escaping runs before any markup is added, so "<5 W" becomes "&lt;5 W" and only the
            // Bold and LineBreak tags added below are read as XAML. & is replaced first so the
            // later entities are not escaped twice.
            List<string> formattedList = new List<string>();

            // ###### decitions ######
            // 1. a substring with colon will be written bold

            string[] substrings = descriptionText.Split('\r');

            string tmpString;
            string replacedString;
            // Lines are split on carriage returns and leftover line feeds are trimmed, so \r\n and
            // \r endings both work, while a text using only \n stays a single line.
            foreach (string substring in substrings)
            {
                tmpString = substring.Trim('\n');

                // Only a line with exactly one colon is bolded, up to and including the colon:
                // "Luminaire efficiency: 80 %" becomes "<Bold>Luminaire efficiency:</Bold> 80 %".
                // Lines with two or more colons stay plain.
                if (tmpString.Contains(":"))
                {
                    // eg "Luminaire efficiency:"
                    if (tmpString.Count(x => x == ':') < 2)
                    {
                        replacedString = tmpString.Replace(":", ":</Bold>");
                        tmpString = "<Bold>" + replacedString;
                    }
                }

                // Every line, including an empty one, gets a LineBreak, so the paragraph ends with
                // a trailing break.
                formattedList.Add(tmpString + "<LineBreak/>");
            }

            StringBuilder sbXaml = new StringBuilder();
            foreach (string line in formattedList)
            {
                sbXaml.Append(line);
            }

            string xamlString = sbXaml.ToString();

            // ProductText keeps the complete markup; the default presentation namespace lets
            // XamlReader resolve FlowDocument, Paragraph, Bold and LineBreak.
            ProductText = "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
                "FontSize=\"9pt\" FontFamily=\"Segoe UI\"><Paragraph>" + xamlString + "</Paragraph></FlowDocument>";
                                        
            // The property is first set to an empty document; LoadArticle then replaces it with
            // the parsed document this method returns.
            FormattedProductText = new FlowDocument();
            return (FlowDocument)XamlReader.Parse(ProductText);
        }

        /// <summary>
        /// This method opens a dialux instance, based on the command wich has 
        /// been send from the "DIALux" global command interface
        /// </summary>
        public void SendToDialux()
        {
            // Sends _currentArticle with the page's language; before any article is loaded, that
            // id is 0.
            newDbSupporter.SendSelectedArticleToDialux( _currentArticle, langId, true );
        }

        /// <summary>
        /// Checks if there are any additional informations
        /// </summary>
        public void CheckAdditionalInformations()
        {
            // Zero from either lookup means the item is absent, and any other id counts as
            // available.
            int pdfId = dataAccess.SearchTable.GetAdditionalPdf( _currentArticle );

            if ( pdfId == 0 )
                DatasheetAvailable = false;
            else
                DatasheetAvailable = true;

            int imgId = dataAccess.SearchTable.GetAdditionalPicture( _currentArticle );

            if ( imgId == 0 )
                AdditionalPictureAvailable = false;
            else
                AdditionalPictureAvailable = true;
        }

        /// <summary>
        /// This method checks if dialux is already running (diasbles command execution for collecting photometry)
        /// </summary>
        /// <param name="sender">Object who triggered the event</param>
        /// <param name="eventArgs">Args from who triggered the event</param>
        public void CheckDialuxRunning( object sender, EventArgs eventArgs )
        {
            // Matches processes by this exact name; several instances may be returned.
            Process[] processes = Process.GetProcessesByName( "DIALux" );

            // The property is set, and its notification raised, on every tick, even when nothing
            // changed.
            if ( processes.Count() > 0 )
                DialuxRunning = true;
            else
                DialuxRunning = false;

            // Only the count is needed, so each returned Process object is disposed at once.
            foreach ( Process process in processes )
                process.Dispose();
        }

        /// <summary>
        /// This method exports the photometry of the current article into a selected folder
        /// </summary>
        /// <returns>Result of the photometry export</returns>
        public int Export()
        {
            // Stays 0 when the dialog is cancelled.
            int res = 0;

            if ( _photometricFolderBrowser == null )
                _photometricFolderBrowser = new PhotometricFolderBrowser();

            if ( _photometryExporter == null )
                _photometryExporter = new PhotometryExporter( defaultDataLocation );

            // The dialog texts are reassigned on every call.
            _photometricFolderBrowser.AllowFolderCreation = true;
            _photometricFolderBrowser.CancelText = "Cancel";
            _photometricFolderBrowser.ExportFormatText = "Export format";
            _photometricFolderBrowser.NoConvTex = "Original";
            _photometricFolderBrowser.OKText = "OK";
            _photometricFolderBrowser.TitleText = "Export photometry";

            // The desktop is the start folder only while the browser has no FolderPath yet; after
            // a confirmed export, _ldtTempPath below takes precedence.
            if ( _photometricFolderBrowser.FolderPath == null || _photometricFolderBrowser.FolderPath == string.Empty )
                if ( Directory.Exists( Environment.GetFolderPath( Environment.SpecialFolder.Desktop ) ) )
                    _photometricFolderBrowser.InitialFolder = Environment.GetFolderPath( Environment.SpecialFolder.Desktop );

            if ( _ldtTempPath != string.Empty )
                _photometricFolderBrowser.InitialFolder = _ldtTempPath;

            // This is a Windows Forms dialog, so its result is compared with DialogResult.OK.
            if ( _photometricFolderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK )
            {
                // Storing the chosen folder in both places makes the next export start there.
                _photometricFolderBrowser.InitialFolder = _photometricFolderBrowser.FolderPath;
                _ldtTempPath = _photometricFolderBrowser.FolderPath;

                // Only the current article is exported, passed as a one-element list.
                List<int> selectedNodes = new List<int>();
                selectedNodes.Add( _currentArticle );

                // Folder, format and rotation come from the browser, and the exporter's result is
                // returned unchanged.
                res = _photometryExporter.ExportPhotometries( selectedNodes, 0, 
                    _photometricFolderBrowser.FolderPath, _strManufName, 
                    _photometricFolderBrowser.PhotometryType, _photometricFolderBrowser.RotateBy90 );
            }

            return res;
        }

        /// <summary>
        /// Returns to the ProductsTypeViewPage
        /// </summary>
        public void Back()
        {
            // Stops the 100 ms polling; nothing in this class restarts the timer.
            timer.Stop();
            // Returns to the level-2 page kept on the main view model.
            this.ViewModel.CurrentView = this.ViewModel.ProductTypeViewLevel2;
        }
        #endregion
    }
}
