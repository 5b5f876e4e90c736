// Stand-in for the maker's parameter server (Interop.Parameter2): it holds values per server
// application and parameter name and tells the subscribers of each pair.
using System;
using System.Collections.Generic;

namespace Lornevia.CommonAndInterfaces.Interop.Parameter2
{
    public interface IParameterServer
    {
        void Subscribe(string serverApplication, string parameterName, Action<object> onValue);
        void Unsubscribe(string serverApplication, string parameterName, Action<object> onValue);
    }

    public class ParameterServer : IParameterServer
    {
        private readonly Dictionary<Tuple<string, string>, object> _values =
            new Dictionary<Tuple<string, string>, object>();
        private readonly Dictionary<Tuple<string, string>, List<Action<object>>> _subscribers =
            new Dictionary<Tuple<string, string>, List<Action<object>>>();

        private static Tuple<string, string> Key(string serverApplication, string parameterName)
        {
            return Tuple.Create(serverApplication, parameterName);
        }

        private List<Action<object>> SubscribersOf(Tuple<string, string> key)
        {
            List<Action<object>> list;
            if (!_subscribers.TryGetValue(key, out list))
            {
                list = new List<Action<object>>();
                _subscribers[key] = list;
            }
            return list;
        }

        /// <summary>
        /// Stores the value and tells each subscriber of that server application and parameter.
        /// </summary>
        public void SetValue(string serverApplication, string parameterName, object value)
        {
            Tuple<string, string> key = Key(serverApplication, parameterName);
            _values[key] = value;
            foreach (Action<object> onValue in SubscribersOf(key).ToArray())
            {
                onValue(value);
            }
        }

        /// <summary>
        /// A subscriber gets the stored value at once, when there is one.
        /// </summary>
        public void Subscribe(string serverApplication, string parameterName, Action<object> onValue)
        {
            Tuple<string, string> key = Key(serverApplication, parameterName);
            SubscribersOf(key).Add(onValue);
            object value;
            if (_values.TryGetValue(key, out value))
            {
                onValue(value);
            }
        }

        public void Unsubscribe(string serverApplication, string parameterName, Action<object> onValue)
        {
            SubscribersOf(Key(serverApplication, parameterName)).Remove(onValue);
        }
    }
}
