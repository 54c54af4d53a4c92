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
            string tpath = "//configuration/customTools/tool";
            XmlNodeList nodes = doc.SelectNodes(tpath);
            foreach (XmlNode node in nodes)
            {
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
