/*
 * Loads a menu plug-in assembly and builds its menu as an XML document from embedded resources.
 * MenuInit.Load creates the plug-in's Menu class, gives it the plug-in's directory as RootPath and
 * calls its LoadMenu. A BasicMenuXML subclass registers assemblies with AddMenuAssembly and then
 * calls LoadMenu with a key. That call loads the chosen assembly's menu resource into the document
 * itself and replaces IncludeXML elements, at any depth below the SOS element, with nodes taken
 * from resources of the registered assemblies. The remaining classes hold the element names,
 * attribute names and text values that menu XML uses, and XmlHelpers reads an attribute with a
 * fallback.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using System.Collections;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using System.Collections.Generic;

namespace Lornevia.MenuManagement
{
    public static class MenuInit
    {

        /// <summary>
        /// Returns null when name is null or the plug-in has no suitable Menu class. Errors from
        /// Assembly.LoadFrom are not caught here.
        /// </summary>
        public static XmlDocument Load(string rootPath, string name)
        {
            if(name != null)
            {
                char[] trimChars = { '\\', '/' };

                // Slashes and backslashes at the joint are trimmed so exactly one backslash
                // separates the parts. A rootPath of "C:\Menus\" with name "/Plug.dll" gives dir
                // "C:\Menus\" and path "C:\Menus\Plug.dll".
                string dir = rootPath.TrimEnd(trimChars) + "\\";
                string path = dir + name.TrimStart(trimChars);
                Assembly ass = Assembly.LoadFrom(path);

                if (null != ass)
                {
                    // The plug-in must contain a class "Lornevia.MenuManagement.Menu" deriving from
                    // BasicMenuXML. Otherwise the cast yields null and Load returns null.
                    var m = ass.CreateInstance("Lornevia.MenuManagement.Menu") as BasicMenuXML;
                    if(m != null)
                    {
                        // RootPath is set before LoadMenu runs, so the subclass's LoadMenu can
                        // already use it. It ends with a backslash.
                        m.RootPath = dir;
                        m.LoadMenu();
                    }
                    return m;
                }
        }

            return null;
        }

    }

    /// <summary>
    /// The menu document is this object itself. A subclass implements LoadMenu() by registering its
    /// assemblies and then calling LoadMenu(key).
    /// </summary>
    public abstract class BasicMenuXML : XmlDocument
    {
        private string rootPath;
        /// <summary>
        /// Maps an assembly's simple name, the part of FullName before the first comma, to the
        /// Assembly.
        /// </summary>
        private Hashtable assemblyHashtable = new Hashtable(3);

        #region public methods and properties

        public BasicMenuXML()
        {
        }

        public string RootPath
        {
            get { return rootPath; }
            set { rootPath = value; }
        }

        public abstract void LoadMenu();

        #endregion

        #region protected methods

        protected void AddMenuAssembly(Assembly assembly)
        {
            try
            {
                // A FullName of "Extra, Culture=neutral, PublicKeyToken=null" is stored under
                // "Extra". A second assembly with the same simple name makes Hashtable.Add throw
                // ArgumentException. That exception is logged and the first assembly stays
                // registered.
                assemblyHashtable.Add(assembly.FullName.Split(',')[0], assembly);
            }
            catch (ArgumentException e)
            {
                MsgLog.LogExMessage("Could not add menu assembly to hash table", e, MessageType.Error, true);
            }
        }

        protected void LoadMenu(string mainKeyName)
        {
            // With no registered assemblies the document stays empty. An unknown key also leaves
            // it unchanged and reports nothing.
            if (assemblyHashtable.Count <= 0) return;
            var ass = assemblyHashtable[mainKeyName] as Assembly;

            if (null != ass)
            {
                // The main assembly must embed its menu as the resource
                // "Lornevia.MenuManagement.Menu.xml".
                Stream s = ass.GetManifestResourceStream("Lornevia.MenuManagement.Menu.xml");
                using (var reader = new StreamReader(s))
                {
                    // LoadXml replaces any content the document held before.
                    LoadXml(reader.ReadToEnd());
                }
                // The XPath "SOS" is evaluated from the document node, so the root element must be
                // named SOS. Otherwise the null node makes AddIncludes throw ArgumentNullException
                // out of LoadMenu.
                AddIncludes(SelectSingleNode(MenuXmlKey.LorneviaOperatingSystem));
            }
        }

        #endregion

        #region private methods

        // This method will find the node IncludeXML and if it is found will include
        // the node specified in the attributes
        private void AddIncludes(XmlNode node)
        {
            // We have to store the includeNode to remove at the end. We cannot do it in foreach
            // because the node is used in the foreach statement
            var removeList = new List<XmlNode>(5);
            // This check sits outside the try block, so the exception reaches the caller instead
            // of being logged.
            if (node == null)
            {
                throw new ArgumentNullException("node", "include node was null in MenuBaseXML.AddInclude");
            }
            try
            {
                // Non-include children are searched recursively, so include elements are found at
                // any depth.
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (NodeIncludeXML.NodeName == child.Name)
                    {
                        // Includes marked run="debug", and those whose substitution returns null,
                        // are never added to removeList. They stay in the tree.
                        if (ShallInclude(child))
                        {
                            XmlNode newNode = SubstituteIncludeNode(child);
                            if (newNode != null)
                            {
                                // The returned node belongs to another XmlDocument, so it must be
                                // imported before this document accepts it.
                                XmlNode importNode = ImportNode(newNode, true);
                                // Inserting before the include element puts the replacement at the
                                // include's position among its siblings.
                                node.InsertBefore(importNode, child);
                                removeList.Add(child);
                                // Now we may have included another Include, do it again
                                AddIncludes(importNode);
                            }
                        }
                    }
                    else
                    {
                        AddIncludes(child);
                    }
                }
                // Now remove the includeXMLNodes found
                foreach (XmlNode includeNode in removeList)
                {
                    node.RemoveChild(includeNode);
                }
            }
            catch (XmlException xmlErr)
            {
                MsgLog.LogExMessage("Failed to add menu xml include file", xmlErr, MessageType.Error, true);
            }
            catch (ArgumentNullException arg)
            {
                MsgLog.LogExMessage("Failed to add menu xml include file (null argument)", arg, MessageType.Error, true);
            }
        }

        // Simple method for checking the attributes for run=debug. We will only run the include if debug==false.
        private bool ShallInclude(XmlNode node)
        {
            // Only the exact, case-sensitive text "debug" excludes a node. A missing "run"
            // attribute or any other value keeps the include.
            bool shallInclude = true;
            // Do we have the attribute "run"?
            XmlAttribute attrRunOnly = node.Attributes[NodeIncludeXML.RunAttribute];
            if (null != attrRunOnly)
            {
                // If the run attribute is debug - don't include - else include
                if (attrRunOnly.InnerText == MenuXmlText.Debug)
                {
                    shallInclude = false;
                }
            }
            return shallInclude;
        }

        // This method will look at the include xml node and substitute the include node
        // with the node found in the file given in the attribute
        private XmlNode SubstituteIncludeNode(XmlNode includeNode)
        {
            // Getting the file name
            string fileName = "";
            XmlNode returnNode = null;
            if (includeNode == null)
            {
                throw new ArgumentNullException("includeNode");
            }
            try
            {
                // The include text has the form "xpath:file". "LevelOne:Extra" loads the resource
                // "Lornevia.MenuManagement.Extra.xml" and takes its first "LevelOne" node.
                string[] s = includeNode.InnerText.Split(':');
                // Only the first two parts are used, so "LevelOne:Extra:More" takes XPath
                // "LevelOne" and file "Extra".
                fileName = s[1];
                // Without an "assembly" attribute, or with a name that was not registered, the
                // method returns null and the include stays in the tree.
                XmlNode attrAssemblyNode = includeNode.Attributes.GetNamedItem(NodeIncludeXML.AssemblyAttribute);
                if (null != attrAssemblyNode)
                {
                    // The attribute value must equal the simple-name key stored by
                    // AddMenuAssembly.
                    var ass = assemblyHashtable[attrAssemblyNode.Value] as Assembly;
                    if (null != ass)
                    {
                        // Loading the xml from the specified assembly and specified node
                        var doc = new XmlDocument();
                        // A missing resource yields a null stream. The StreamReader constructor
                        // then throws ArgumentNullException, which the handler below logs with the
                        // embedded-resource hint.
                        Stream includeStream = ass.GetManifestResourceStream("Lornevia.MenuManagement." + fileName + ".xml");
                        using (includeStream)
                        using (StreamReader reader = new StreamReader(includeStream))
                        {
                            doc.LoadXml(reader.ReadToEnd());
                            // The XPath runs from the document node, so a bare name matches only
                            // the resource's root element, while a path such as "//X" searches
                            // deeper. No match returns null.
                            returnNode = doc.SelectSingleNode(s[0]);
                        }
                    }
                }
            }
            catch (ArgumentNullException argEx)
            {
                MsgLog.LogExMessage("Error while substituting include xml file (null argument): " + fileName +
                                    " - the file should be 'Embedded Resource' in VisualStudio!", argEx, MessageType.Warning, true);
            }
            catch (XmlException xmlEx)
            {
                MsgLog.LogExMessage("Error while substituting include xml file: " + fileName, xmlEx, MessageType.Warning, true);
            }
            catch (IndexOutOfRangeException idxEx)
            {
                // A text without ':' names no file; the include is skipped and stays in the tree.
                MsgLog.LogExMessage("Include xml text has no ':' before the file name: " + includeNode.InnerText, idxEx, MessageType.Warning, true);
            }

            // Null means no substitution for any reason, and the caller then leaves the include
            // element in place.
            return returnNode;
        }

        #endregion
    }

    /// <summary>
    /// Element names used in menu XML. LorneviaOperatingSystem is the element where LoadMenu starts
    /// expanding includes.
    /// </summary>
    public class MenuXmlKey
    {
        public const string LorneviaOperatingSystem = "SOS";
        public const string LevelOne = "LevelOne";
        public const string LeftButton = "LeftButton";
        public const string RightButton = "RightButton";
        public const string InfoArea = "InfoArea";
    }

    /// <summary>
    /// The element and attribute names that AddIncludes, ShallInclude and SubstituteIncludeNode
    /// look for.
    /// </summary>
    public class NodeIncludeXML
    {
        public const string NodeName = "IncludeXML";
        public const string RunAttribute = "run";
        public const string AssemblyAttribute = "assembly";
    }

    public class NodeLevelTwo
    {
        public const string NodeName = "LevelTwo";
        public const string TabHeightAttribute = "height";
    }

    public class NodeMenuControl
    {
        // Up or down menu
        public const string NodeName = "MenuControl";
        public const string WidthAttribute = "width";
        public const string TopMarginAttribute = "topMargin";
    }

    public class NodeMenuItem
    {
        public const string NodeName = "MenuItem";
        public const string TypeAttribute = "type";
        public const string HeightAttribute = "height";
        public const string DebugLevelAttribute = "debugLevel";
        public const string UseNameAttribute = "useName";
    }
    public class NodeActiveSource
    {
        public const string NodeName = "ActiveSource";
        public const string SourceListAttribute = "sourceList";
        public const string ParameterAttribute = "parameter";
        public const string RootPathAttribute = "rootPath";
    }

    public class NodeButton
    {
        public const string NodeName = "Button";
        public const string NameAttribute = "name";
        public const string NamespaceAttribute = "namespace";
        public const string IconAttribute = "icon";
        public const string Icon2Attribute = "icon2";
        public const string Icon2SelectAttribute = "icon2select";
        public const string IconMarginFactorAttribute = "iconMarginFactor";
        public const string Icon2MarginFactorAttribute = "icon2MarginFactor";
        public const string UnitAttribute = "unit";
        public const string TextPositionAttribute = "textPosition";
        public const string ScrollAttribute = "scroll";
        public const string DialogAttribute = "dialog";
    }
    public class NodeRightButton
    {
        public const string NodeName = "RightButton";
        public const string IconAttribute = "icon";
    }
    public class NodeModeButton
    {
        public const string NodeName = "ModeButton";
        public const string PositionAttribute = "position";
        public const string TextAttribute = "text";
    }
    public class NodeRadioButtons
    {
        public const string NodeName = "RadioButtons";
        public const string OffStateAttribute = "offState";
    }
    public class NodeRadioButton
    {
        public const string NodeName = "RadioButton";
        public const string NameAttribute = "name";
        public const string NamespaceAttribute = "namespace";
        public const string IconAttribute = "icon";
        public const string WidthAttribute = "width";
        public const string StateAttribute = "state";
    }

    public class NodeContext
    {
        public const string NodeName = "Context";
        public const string EditAttribute = "edit";
        public const string ApplyToAllButtonAttribute = "applyToAll";
        public const string HasApplyToAllButtonAttribute = "hasApplyToAll";
        public const string CloseOnClickAttribute = "closeOnClick";
    }

    public class NodeTab
    {
        public const string NodeName = "Tab";
        public const string NameAttribute = "name";
        public const string SubstituteNameAttribute = "substituteName";
        public const string FlapIconNameAttribute = "flapIconName";
        public const string HelpAttribute = "help";
        public const string UseNameAttribute = "useName";
    }

    public class NodeValue
    {
        public const string NodeName = "Value";
        public const string NameAttribute = "name";
        public const string NamespaceAttribute = "namespace";
        public const string UnitAttribute = "unit";
        public const string PrefixAttribute = "prefix";
        public const string MaxLengthAttribute = "maxLength";
    }

    public class NodeInfoValue
    {
        public const string NodeName = "InfoValue";
        public const string NameAttribute = "name";
        public const string NamespaceAttribute = "namespace";
        public const string UnitAttribute = "unit";
        public const string UnderlineAttribute = "underline";
        public const string UseTitleAttribute = "useTitle";
    }

    public class NodeParameter
    {
        public const string NodeName = "Parameter";
        public const string ListParameter = "ParameterList";
        public const string LeftRightParameter = "ParameterLeftRight";
        public const string NameAttribute = "name";
        public const string TypeAttribute = "type";
        public const string LocationAttribute = "location";
        public const string FormatAttribute = "format";
        public const string CursorAttribute = "cursor";
        public const string CommandAttribute = "command";
        public const string ListAttribute = "list";
        public const string UnitTypeAttribute = "unitType";
        public const string StepAttribute = "step";
        public const string PressedValueAttribute = "pressedValue";
        public const string FalseTrueTextAttribute = "falseTrueText";
        public const string MultiplyFactorAttribute = "multiplyFactor"; 
        public const string ChangeSignAttribute = "changeSign";

    }

    public class NodeAccelerate
    {
        public const string NodeName = "Accelerate";
        public const string TypeAttribute = "type";
        public const string StepFactorAttribute = "stepFactor";
    }

    /// <summary>
    /// These values equal the literal attribute names that EnableParameter reads from its node.
    /// </summary>
    public class NodeEnableParameter
    {
        public const string NodeName = "EnableParameter";
        public const string NameAttribute = "name";
        public const string LocationAttribute = "location";
        public const string DisabledAttribute = "disabled";
    }

    public class NodeDialog
    {
        public const string NodeName = "Dialog";
        public const string PathAttribute = "path";
        public const string TypeAttribute = "type";
        public const string LaunchInfo = "launchInfo";
        public const string Modeless = "modeless";
    }

    public class NodeLogo
    {
        public const string NodeName = "Logo";
        public const string IconAttribute = "icon";
    }

    public class NodePanelSetup
    {
        public const string NodeName = "PanelSetup";
        public const string LogoWidthAttribute = "logoWidth";
        public const string ThreePartiteAttribute = "threePartite";
        public const string HeightAttribute = "height";
        public const string ButtonMarginsAttribute = "buttonMargins";
        public const string ButtonSpaceAttribute = "buttonSpace";
        public const string ButtonHeightAttribute = "buttonHeight";
        public const string MinPanelHeightAttribute = "minPanelHeight";
        public const string SpaceAttribute = "space";
        public const string FontAttribute = "font";
        public const string ContextFontAttribute = "contextFont";
    }

    public class NodeTopLine
    {
        public const string NodeName = "TopLine";
        public const string HelpAttribute = "help";
        public const string ProductNameAttribute = "productName";
    }

    public class NodeBottomLine
    {
        public const string NodeName = "BottomLine";
    }

    /// <summary>
    /// Text values that may appear in menu XML attributes. Debug is the value that makes
    /// ShallInclude skip an include, and LocationAutomatic equals the "Auto" string that
    /// EnableParameter treats as remote.
    /// </summary>
    public class MenuXmlText
    {
        // types
        public const string Integer = "int";
        public const string Bool = "bool";
        public const string Long = "long";
        public const string Double = "double";
        public const string String = "string";
        // types of MenuItems
        public const string MenuTypeSpace = "Space";
        public const string MenuTypeSingle = "Single";
        public const string MenuTypeThreePartite = "ThreePartite";
        public const string MenuTypeMode = "Mode";
        public const string MenuTypeDialog = "Dialog";
        public const string MenuTypeCommand = "Command";
        public const string MenuTypeRadioButton = "RadioButton";
        public const string MenuTypeInfoArea = "InfoArea";
        public const string MenuTypeBool = "Bool";

        // locations of parameter
        public const string LocationLocal = "Local";
        public const string LocationAutomatic = "Auto";

        // cursors
        public const string CursorWait = "Wait";

        // FreeRun
        public const string FreeRun = "FreeRun";

        // Debug
        public const string Debug = "debug";
    }

    public class XmlHelpers
    {
        /// <summary>
        /// Returns defaultValue when the node is null or lacks the attribute. An attribute that is
        /// present but empty returns "", not the default.
        /// </summary>
        public static string GetAttribute(XmlNode node, string attributeName, string defaultValue)
        {
            if (node != null)
            {
                XmlAttribute attr = node.Attributes[attributeName];
                if (attr == null)
                {
                    return defaultValue;
                }
                return attr.InnerText;
            }
            return defaultValue;
        }
    }
}
