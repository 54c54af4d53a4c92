/*
 * Turns each tool element under configuration/customTools in the inherited settings document into
 * a CustomTool, reading its displayText and program attributes.
 */
using System;
using System.Collections.Generic;
using Pelrorix.Utilities;
using System.Xml;

namespace DependsNet
{
    public class XmlSettingsEx : XmlSettings
    {
        public XmlSettingsEx(string file) : base(file)
        {
        }

        public List<CustomTool> GetDefinedTools()
        {
            List<CustomTool> tools = new List<CustomTool>();
            XmlNodeList nodes = doc.SelectNodes("//configuration/customTools/tool");
            foreach (XmlNode node in nodes)
            {
                // A missing attribute makes its Value access throw, so the error is logged and
                // only that tool is skipped while the rest still load.
                try
                {
                    CustomTool ct = new CustomTool();
                    ct.DisplayText = node.Attributes["displayText"].Value;
                    ct.Executable = node.Attributes["program"].Value;
                    tools.Add(ct);
                }
                catch (Exception ex)
                {
                    ErrorDump.DumpError(ex.Message);
                }
            }
            return tools;
        }
    }
}
