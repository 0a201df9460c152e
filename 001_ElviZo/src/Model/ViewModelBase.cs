using System.ComponentModel;


namespace ElviZo.Model
{
    /// <summary>
    /// This class is the base class for all subclasses of ViewModels
    /// (sort of MVVM, but hacked together)
    /// </summary>
    class ViewModelBase : INotifyPropertyChanged        // Property changed event handler is in this class
    {
        /// <summary>
        /// Handlers receive the view model itself as sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing while nobody is subscribed; otherwise every subscriber is told the property
        /// name.
        /// </summary>
        protected virtual void RaisePropertyChanged( string propertyName )
        {
            if ( PropertyChanged != null )
                this.PropertyChanged.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
