// Stand-in for the maker's parameter client (Utility.Parameter.User): a proxy for one parameter,
// and a set of proxies that subscribes them to a parameter server under one server application.
using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
    public class ParameterProxy
    {
        public class ValueChangeEventArgs : EventArgs
        {
            public object parameterValue;
        }

        public event EventHandler<ValueChangeEventArgs> ValueChangeEvent;

        public string Name { get; private set; }

        public ParameterProxy Initialize(string name)
        {
            Name = name;
            return this;
        }

        internal void OnValue(object value)
        {
            if (ValueChangeEvent != null)
            {
                ValueChangeEvent(this, new ValueChangeEventArgs { parameterValue = value });
            }
        }
    }

    public class ParameterProxySet
    {
        private readonly IParameterServer _server;
        private readonly List<ParameterProxy> _proxies = new List<ParameterProxy>();
        private readonly List<KeyValuePair<string, ParameterProxy>> _subscribed =
            new List<KeyValuePair<string, ParameterProxy>>();

        public ParameterProxySet(IParameterServer server)
        {
            _server = server;
        }

        public void Add(ParameterProxy proxy)
        {
            _proxies.Add(proxy);
        }

        /// <summary>
        /// Subscribes each added proxy's parameter under the given server application.
        /// </summary>
        public void Subscribe(string serverApplication)
        {
            foreach (ParameterProxy proxy in _proxies)
            {
                _subscribed.Add(new KeyValuePair<string, ParameterProxy>(serverApplication, proxy));
                _server.Subscribe(serverApplication, proxy.Name, proxy.OnValue);
            }
        }

        public void Unsubscribe()
        {
            foreach (KeyValuePair<string, ParameterProxy> entry in _subscribed)
            {
                _server.Unsubscribe(entry.Key, entry.Value.Name, entry.Value.OnValue);
            }
            _subscribed.Clear();
        }
    }
}
