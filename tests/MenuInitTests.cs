/*
 * Tests MenuInit.Load with this assembly's Menu class, which loads the menu named after the test
 * assembly, and the fallback rules of XmlHelpers.GetAttribute.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace Lornevia.MenuManagement
{
    /// <summary>
    /// The menu class that MenuInit.Load creates from this test assembly.
    /// </summary>
    public class Menu : BasicMenuXML
    {
        public override void LoadMenu()
        {
            AddMenuAssembly(typeof(Menu).Assembly);
            LoadMenu("Lornevia.MenuManagement.Tests");
        }
    }

    public class MenuInitTests
    {
        [Fact]
        public void LoadReplacesIncludesWithEmbeddedFragments()
        {
            string dir = Path.GetDirectoryName(typeof(Menu).Assembly.Location);

            // The folder ends in a slash and the file name starts with one; RootPath is expected
            // as the folder plus one backslash, and the cast shows the returned document is the
            // Menu object itself.
            var menu = (BasicMenuXML)MenuInit.Load(dir + "/", "/Lornevia.MenuManagement.Tests.dll");

            Assert.Equal(dir + "\\", menu.RootPath);
            // Fragments are spliced in place, a button between a and b and a whole LevelOne, while
            // three IncludeXML elements, one with run="debug" and one naming a Missing fragment,
            // stay verbatim.
            Assert.Equal(
                "<SOS>" +
                "<LevelOne name=\"first\"><Button name=\"a\" /><Button name=\"included\" /><Button name=\"b\" /></LevelOne>" +
                "<LevelOne name=\"extra\"><Button name=\"included\" /></LevelOne>" +
                "<IncludeXML assembly=\"Lornevia.MenuManagement.Tests\" run=\"debug\">Fragment/LevelOne:Extra</IncludeXML>" +
                "<IncludeXML assembly=\"Lornevia.MenuManagement.Tests\">Fragment/LevelOne:Missing</IncludeXML>" +
                "<IncludeXML assembly=\"Lornevia.MenuManagement.Tests\">Fragment/LevelOne</IncludeXML>" +
                "</SOS>",
                menu.OuterXml);
        }

        [Fact]
        public void LoadWithoutNameGivesNull()
        {
            Assert.Null(MenuInit.Load("anywhere", null));
        }
    }

    public class XmlHelpersTests
    {
        [Fact]
        public void GetAttributeFallsBackOnlyWhenNodeOrAttributeIsMissing()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Value name=\"Speed\" unit=\"\" />");
            XmlNode node = doc.DocumentElement;

            Assert.Equal("Speed", XmlHelpers.GetAttribute(node, NodeValue.NameAttribute, "x"));
            // An empty attribute comes back as is; only an absent attribute or a null node gives
            // the fallback.
            Assert.Equal("", XmlHelpers.GetAttribute(node, NodeValue.UnitAttribute, "x"));
            Assert.Equal("x", XmlHelpers.GetAttribute(node, NodeValue.PrefixAttribute, "x"));
            Assert.Equal("x", XmlHelpers.GetAttribute(null, NodeValue.NameAttribute, "x"));
        }
    }
}
