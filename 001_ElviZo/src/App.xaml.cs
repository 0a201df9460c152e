/*
 * Checks that the catalogue has a search table for the UI culture's LCID and loads it, then opens
 * a window showing the product type pages. Without that table it shows a message and shuts down.
 */
using System.Globalization;
using System.Windows;
using DatabaseAccess;
using ElviZo.Model;
using ElviZo.View;

namespace ElviZo
{
    /// <summary>
    /// The start: opens the catalogue, reads the search table of the user's language and shows the
    /// product type pages
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup( StartupEventArgs e )
        {
            base.OnStartup( e );

            int lang = CultureInfo.CurrentUICulture.LCID;
            DataAccess access = DataAccess.GetInstance();
            if ( !access.IsStExists( lang ) )
            {
                MessageBox.Show( string.Format( "The catalogue has no search table for LCID {0}.", lang ), "ElviZo" );
                Shutdown();
                return;
            }
            // This must run before the view model is built, because the level 1 page queries the
            // search table in its constructor.
            access.ReadSearchTable( lang );

            Window window = new Window
            {
                Title = "ElviZo",
                Width = 900,
                Height = 700,
                Content = new ProductTypeContainer { DataContext = new MainContentViewModel( access, lang ) }
            };
            window.Show();
        }
    }
}
