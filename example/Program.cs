/*
 * Runs the menu shell in a console: loads and prints the menu built from this assembly, then hooks
 * each EnableParameter node to a parameter server and data-source manager found through a service
 * locator. It steps a mode parameter through values and a change of active source, then prints two
 * TopValueItem nodes. Button changes print through ConsoleButton under the heading of the step
 * that caused them.
 */
using System;
using System.IO;
using System.Xml;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.MenuManagement
{
    /// <summary>
    /// This program is its own menu plug-in: MenuInit.Load creates this class from its assembly.
    /// </summary>
    public class Menu : BasicMenuXML
    {
        public override void LoadMenu()
        {
            AddMenuAssembly(typeof(Menu).Assembly);
            LoadMenu("Example");
        }
    }

    /// <summary>
    /// Plays the menu shell: loads the menu, drives its button and shows its value items.
    /// </summary>
    public static class Program
    {
        private class ConsoleButton : IParameterUser
        {
            public void OnParameterChanged(object sender, ButtonParameterEventArgs e)
            {
                Console.WriteLine("  button " + e.Index + " enabled: " + e.Enabled);
            }
        }

        public static void Main()
        {
            string file = typeof(Menu).Assembly.Location;
            // Folder and file name go in separately; the tests show that a trailing slash on the
            // folder and a leading slash on the file name are accepted too.
            XmlDocument menu = MenuInit.Load(Path.GetDirectoryName(file), Path.GetFileName(file));
            // Disposing the writer flushes the indented XML before the blank line and any later
            // output.
            using (XmlWriter writer = XmlWriter.Create(Console.Out, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                menu.Save(writer);
            }
            Console.WriteLine();

            var server = new ParameterServer();
            var sources = new DataSourceManager();
            var locator = new ServiceLocator();
            // Keys are the interface types, since the stub locator finds a service only under the
            // exact type it was added with.
            locator.AddService(typeof(IParameterServer), server);
            locator.AddService(typeof(IDataSourceManager), sources);
            // Indexes count from 0; the tests expect button events to report 100 plus this index.
            int index = 0;
            foreach (XmlNode node in menu.SelectNodes("//" + NodeEnableParameter.NodeName))
            {
                Console.WriteLine("Advice:");
                new EnableParameter(node, locator, index++).Advice(new ConsoleButton());
            }
            Console.WriteLine("Sonar/Mode = 3 on Local:");
            server.SetValue("Local", "Sonar/Mode", 3);
            Console.WriteLine("Sonar/Mode = 1 on Local:");
            server.SetValue("Local", "Sonar/Mode", 1);
            // The Remote value is stored while nothing listens on Remote; the tests show it
            // reaches Auto parameters once Remote becomes active, because the server replays a
            // stored value on subscribe.
            Console.WriteLine("Sonar/Mode = 0 on Remote, then Remote becomes the active source:");
            server.SetValue("Remote", "Sonar/Mode", 0);
            sources.ActiveSource = "Remote";

            IMenuItemNode[] items =
            {
                new TopValueItem(menu.SelectSingleNode("//" + NodeValue.NodeName), true, false),
                new TopValueItem("Depth", "Sonar", "Sonar/Depth", TopValueItem.ValueType.Double, TopValueItem.UnitType.Depth, true)
            };
            foreach (IMenuItemNode item in items)
            {
                Console.WriteLine(item.ItemName + ": " + item.ItemNode.OuterXml);
            }
        }
    }
}
