/*
 * Tests EnableParameter with the stub server and data-source manager: parameters built from XML
 * with disabled="0;3" advise this class, which logs each button event in order for comparison.
 * xUnit makes a fresh instance per test, so every log starts empty.
 */
using System.Collections.Generic;
using System.Xml;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Xunit;

namespace Lornevia.MenuManagement
{
    public class EnableParameterTests : IParameterUser
    {
        private readonly ParameterServer _server = new ParameterServer();
        private readonly DataSourceManager _sources = new DataSourceManager();
        private readonly ServiceLocator _locator = new ServiceLocator();
        private readonly List<string> _events = new List<string>();

        public EnableParameterTests()
        {
            _locator.AddService(typeof(IParameterServer), _server);
            _locator.AddService(typeof(IDataSourceManager), _sources);
        }

        void IParameterUser.OnParameterChanged(object sender, ButtonParameterEventArgs e)
        {
            // The expected lists show the index as 100 plus the index given to the constructor, so
            // index 2 logs as 102.
            _events.Add(e.Index + (e.Enabled ? " on" : " off"));
        }

        private EnableParameter Create(string location, int index)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<EnableParameter name=\"Mode\"" + (location == null ? "" : " location=\"" + location + "\"") +
                        " disabled=\"0;3\" />");
            var enableParameter = new EnableParameter(doc.DocumentElement, _locator, index);
            enableParameter.Advice(this);
            return enableParameter;
        }

        [Fact]
        public void DisabledValuesTurnTheButtonOffAndOn()
        {
            // Trace: Advice gives 102 on; 3 turns it off; 0 keeps it off, so no event; null is not
            // disabled, so on; 1 keeps it on, so no event.
            Create("Local", 2);
            _server.SetValue("Local", "Mode", 3);
            _server.SetValue("Local", "Mode", 0);
            _server.SetValue("Local", "Mode", null);
            _server.SetValue("Local", "Mode", 1);

            Assert.Equal(new[] { "102 on", "102 off", "102 on" }, _events);
        }

        [Fact]
        public void OnlyAutoParametersFollowTheActiveSource()
        {
            Create("Auto", 1);
            Create("Local", 2);
            Create(null, 3);
            // This 0 is replayed when the Auto parameter moves to Remote (101 off); 102 and 103
            // follow Local, so a missing location acts like Local.
            _server.SetValue("Remote", "Mode", 0);
            _sources.ActiveSource = "Remote";
            _server.SetValue("Local", "Mode", 3);
            _server.SetValue("Local", "Mode", 1);

            Assert.Equal(new[] { "101 on", "102 on", "103 on", "101 off", "102 off", "103 off", "102 on", "103 on" }, _events);
        }
    }
}
