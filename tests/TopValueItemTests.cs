/*
 * Tests a TopValueItem built from code, which makes its own Value node, and one made from an
 * existing Value element, which it keeps.
 */
using System.Xml;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Xunit;

namespace Lornevia.MenuManagement
{
    public class TopValueItemTests
    {
        [Fact]
        public void ItemFromCodeBuildsItsValueNode()
        {
            IMenuItemNode item = new TopValueItem("Speed", "Nav", "Nav/Speed", TopValueItem.ValueType.Double,
                TopValueItem.UnitType.None, true);

            // Nav and Speed give NavSpeed; the node gets prefix Speed, location Auto and, for
            // Double, type double with the .NET format F1, one decimal.
            Assert.Equal("NavSpeed", item.ItemName);
            Assert.Equal("<Value name=\"Speed\" namespace=\"Nav\" prefix=\"Speed\" maxLength=\"11\">" +
                         "<Parameter type=\"double\" name=\"Nav/Speed\" location=\"Auto\" format=\"F1\" /></Value>",
                         item.ItemNode.OuterXml);
        }

        [Fact]
        public void ItemFromXmlKeepsItsNodeAndRaisesTitleChanges()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Value name=\"Speed\" namespace=\"Nav\" />");
            var item = new TopValueItem(doc.DocumentElement, false, false);
            int titleChanges = 0;
            item.OnTitleChanged += (sender, e) => titleChanges++;

            item.ForceTitleTranslate = "Speed";

            // Same object, not a copy; one set of ForceTitleTranslate raised exactly one title
            // change.
            Assert.Same(doc.DocumentElement, item.ItemNode);
            Assert.Equal("NavSpeed", item.ValueName);
            Assert.Equal(1, titleChanges);
        }
    }
}
