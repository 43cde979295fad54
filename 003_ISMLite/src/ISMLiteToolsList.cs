using System.Collections.Generic;
using System.Xml.Serialization;

namespace ISMLite
{
    /// <summary>
    /// Contents of Tools.xml, read with XmlSerializer at start-up: each Tool names its executable,
    /// its folder under ..\Tools\ (also the button label) and its icon file in that folder.
    /// </summary>
    [XmlRoot("ISMLiteToolsList")]
    public class ISMLiteToolsList
    {
        public ToolsList ToolsElement;

        public class ToolsList
        {
            [XmlElement("Tool")]
            public List<Tool> ToolList = new List<Tool>();
        }

        public class Tool
        {
            public string Exe;
            public string folder;
            public string Iconname;
        }
    }
}
