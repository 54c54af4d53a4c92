using System;
using System.Xml;

namespace Pelrorix.Utilities
{
    public class XmlSettings
    {
        protected string file;
        protected XmlDocument doc;

        public static string ConfigFile
        {
            get { return AppDomain.CurrentDomain.SetupInformation.ConfigurationFile; }
        }

        public XmlSettings(string file)
        {
            this.file = file;
            doc = new XmlDocument();
            doc.Load(file);
        }

        public string SettingsFile
        {
            get { return file; }
        }

        public string this[string name]
        {
            get
            {
                return ReadSetting(name);
            }
            set
            {
                SetSetting(name, value);
            }
        }

        public void Remove(string name)
        {
            XmlNode node = GetSettingNode(name);
            if (node != null)
            {
                RootNode.RemoveChild(node);
            }
        }
        public void Save()
        {
            doc.Save(file);
        }

        protected XmlNode RootNode
        {
            get { return doc.SelectSingleNode("/settings"); }
        }

        #region config file I/O

        protected string ReadSetting(string name)
        {
            // Look up node and if value, return it
            XmlNode node = GetSettingNode(name);

            // Check the value attribute
            if (node == null || node.Attributes.Count == 0 || node.Attributes["value"] == null)
            {
                return null;
            }

            return node.Attributes["value"].Value;
        }

        protected void SetSetting(string name, string value)
        {
            // Look up node and if found, use it. Otherwise create one
            XmlNode node = GetSettingNode(name);
            if (node == null)
            {
                node = CreateSettingNode(name);
            }
            // Now set the value
            node.Attributes["value"].Value = value;
        }

        /// <summary>
        /// If a setting doesn't exist return null.
        /// </summary>
        /// <param name="name">Name of the setting to retrieve</param>
        /// <returns>Associated node</returns>
        protected XmlNode GetSettingNode(string name)
        {
            return doc.SelectSingleNode(string.Format("/settings/setting[@name={0}]", XPathLiteral(name)));
        }

        private static string XPathLiteral(string value)
        {
            if (value == null)
            {
                return "''";
            }
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Creates a new setting node in the document with the specified name.
        /// </summary>
        /// <param name="name">Name of the node to create</param>
        /// <returns>Newly created node</returns>
        protected XmlNode CreateSettingNode(string name)
        {
            // Create new node and append to settings node
            XmlNode node = doc.CreateNode(XmlNodeType.Element, "setting", string.Empty);
            this.RootNode.AppendChild(node);

            XmlAttribute nameAtt = doc.CreateAttribute("name");
            node.Attributes.Append(nameAtt);
            nameAtt.Value = name;

            XmlAttribute valueAtt = doc.CreateAttribute("value");
            node.Attributes.Append(valueAtt);
            return node;
        }
        #endregion
    }
}
