/*
 * Tracks one named parameter and tells registered users whether a menu element is enabled, which
 * it is unless the parameter's current value equals an entry in the node's semicolon-separated
 * "disabled" list. The constructor reads the XML attributes, subscribes a ParameterProxySet under
 * the "Local" prefix and, for location "Auto", registers itself as a data source observer. Value
 * changes recompute the state and notify users only when it flips. NotifyActiveSourceChanged moves
 * the subscription to a new server application prefix for remote parameters. Advice adds a user
 * and sends it the current state at once.
 */
using System.Collections;
using System.Linq;
using System.Xml;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.MenuManagement
{
    public class EnableParameter : IDataSourceObserver, IEnableParameter
    {
        private const bool Locked = false;
        private readonly ParameterProxy _parameter = new ParameterProxy();
        private readonly ArrayList _disableList = new ArrayList();
        private ParameterProxySet _paramSet;
        private string _serverApplicationPrefix = "Local";
        private bool _enabled = true;
        private readonly bool _useRemote;
        private readonly string _parameterName;
        private readonly int _enableIndex;
        /// <summary>
        /// Added to the caller's index, so an enableIndex of 3 is reported as 103 in the event
        /// arguments.
        /// </summary>
        public const int IndexStartOffset = 100;


        private delegate void ParameterChanged(object sender, ButtonParameterEventArgs e);

        private event ParameterChanged OnParameterChanged;

        public EnableParameter(XmlNode parameterNode, IServiceLocator locator, int enableIndex)
        {
            _enableIndex = enableIndex + IndexStartOffset;
            XmlAttribute attr = parameterNode.Attributes["name"];
            if (attr != null)
            {
                _parameterName = attr.InnerText;
            }

            attr = parameterNode.Attributes["disabled"];
            if (attr != null)
            {
                // A value of "0;2" gives the entries "0" and "2". A trailing ";" adds an empty
                // entry, which matches a value whose string form is empty.
                _disableList.AddRange(attr.InnerText.Split(';'));
            }

            // Only "Auto" selects the remote source. "Local", any other value and a missing
            // attribute all read the parameter locally.
            switch (XmlHelpers.GetAttribute(parameterNode, "location", "Local"))
            {
                case "Auto":
                    _useRemote = true;
                    break;
                case "Local":
                    _useRemote = false;
                    break;
                default:
                    _useRemote = false;
                    break;
            }

            // The server is looked up with "as", so a service of another type arrives as null. Any
            // exception during setup is logged inside InitializeParameters and is not thrown from
            // the constructor.
            InitializeParameters(locator.LocateService(typeof (IParameterServer)) as IParameterServer);

            if (_useRemote)
            {
                var dataSourceManager = locator.LocateService(typeof (IDataSourceManager)) as IDataSourceManager;
                if (dataSourceManager != null)
                {
                    dataSourceManager.AddDataSourceObserver(this);
                }
            }
        }

        private void InitializeParameters(IParameterServer parameterServer)
        {
            #region PARAMETERS
            
            try
            {
                _paramSet = new ParameterProxySet(parameterServer);
                _paramSet.Add(_parameter.Initialize(_parameterName));
                // The handler is attached before Subscribe, so value changes raised while or after
                // subscribing reach ParameterValueChangeEvent.
                _parameter.ValueChangeEvent += ParameterValueChangeEvent;
                
                _paramSet.Subscribe(_serverApplicationPrefix);
            }
            catch (System.Exception ex)
            {
                // Failures are only logged at debug level. The object is still built, and _enabled
                // keeps its initial true.
                MsgLog.LogDebugMessage("Failed in EnableParameter.InitializeParameters: " + ex.Message);
            }

            #endregion
        }

        private void NotifyChanges()
        {
            if (OnParameterChanged != null)
            {
                // Only _enabled and _enableIndex vary between notifications; every other argument
                // is fixed.
                OnParameterChanged(this, new ButtonParameterEventArgs(true, _enabled, false, false, InputStatus.Locked, null, null, _enableIndex,
                                                                      PlusMinusState.None, false, false, false, ""));
            }
        }

        public void Advice(IParameterUser parameterUser)
        {
            // The new user is sent the current state at once instead of waiting for the next
            // change. Advising the same user twice attaches its handler twice, so it is then
            // called twice per change.
            OnParameterChanged += parameterUser.OnParameterChanged;
            NotifyChanges();
        }


        private void ParameterValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            // A null value leaves the current state and notifies no one.
            if (args.parameterValue == null)
                return;

            // Enabled only if the value's string differs from every disabled entry, compared
            // exactly and case-sensitively. With entries "0" and "2", a value of 2 gives false. An
            // empty list always gives true.
            var enabled = _disableList.Cast<string>().All(disableValue => args.parameterValue.ToString() != disableValue);
            if (enabled != _enabled)
            {
                _enabled = enabled;
                NotifyChanges();
            }
        }


        public void NotifyActiveSourceChanged(string bstrServerApplication)
        {
            // Local parameters only reset the prefix and keep their subscription. Remote ones
            // unsubscribe and then subscribe again under the new application name.
            _serverApplicationPrefix = (_useRemote) ? bstrServerApplication : "Local";
            if (_useRemote)
            {
                _paramSet.Unsubscribe();
                _paramSet.Subscribe(_serverApplicationPrefix);
            }
        }
    }
}
