// Stand-in for the maker's data-source server (Interop.RemoteCommandManagement): only the members
// that Lornevia.MenuManagement calls, and a manager that tells its observers of the active source.
using System.Collections.Generic;

namespace Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement
{
    public interface IDataSourceObserver
    {
        void NotifyActiveSourceChanged(string bstrServerApplication);
    }

    public interface IDataSourceManager
    {
        void AddDataSourceObserver(IDataSourceObserver observer);
    }

    public class DataSourceManager : IDataSourceManager
    {
        private readonly List<IDataSourceObserver> _observers = new List<IDataSourceObserver>();
        private string _activeSource;

        public void AddDataSourceObserver(IDataSourceObserver observer)
        {
            _observers.Add(observer);
        }

        /// <summary>
        /// Setting the active source tells each observer its server application name.
        /// </summary>
        public string ActiveSource
        {
            get { return _activeSource; }
            set
            {
                _activeSource = value;
                foreach (IDataSourceObserver observer in _observers.ToArray())
                {
                    observer.NotifyActiveSourceChanged(value);
                }
            }
        }
    }
}
