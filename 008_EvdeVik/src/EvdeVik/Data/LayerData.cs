using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace EvdeVik.Data
{
    /// <summary>
    /// The layers of one job, read from and written back to the host's layer XML
    /// (&lt;LayerData&gt;&lt;Layer&gt;&lt;name&gt;…&lt;/name&gt;&lt;bCMYK&gt;…&lt;/bCMYK&gt;…&lt;/Layer&gt;&lt;/LayerData&gt;,
    /// one element per Layer value). With no layer, Enabled is false.
    /// </summary>
    public class LayerData
    {
        public List<Layer> lstLayers { get; set; } = new List<Layer>();

        public bool Enabled { get { return lstLayers.Count > 0; } }

        /// <summary>
        /// Returns false for empty text or a root other than LayerData; missing values keep
        /// their defaults.
        /// </summary>
        public bool LoadFromXML(string sXMLData)
        {
            lstLayers.Clear();
            if (string.IsNullOrEmpty(sXMLData))
                return false;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sXMLData);
            XmlElement root = xmlDoc.DocumentElement;
            if (root == null || root.Name != "LayerData")
                return false;

            foreach (XmlNode layerNode in root.SelectNodes("Layer"))
            {
                Layer layer = new Layer();
                foreach (XmlNode node in layerNode.ChildNodes)
                {
                    string s = node.InnerText;
                    switch (node.Name)
                    {
                        case "name": layer.name = s; break;
                        case "bCMYK": layer.bCMYK = Convert.ToBoolean(s); break;
                        case "bHasWhite": layer.bHasWhite = Convert.ToBoolean(s); break;
                        case "alphaEnabled": layer.alphaEnabled = Convert.ToBoolean(s); break;
                        case "clearEnabled": layer.clearEnabled = Convert.ToBoolean(s); break;
                        case "bInkRemovalEnabled": layer.bInkRemovalEnabled = Convert.ToBoolean(s); break;
                        case "useAlpha": layer.useAlpha = Convert.ToInt32(s); break;
                        case "whiteUsage": layer.whiteUsage = Convert.ToInt32(s); break;
                        case "gammaAlpha": layer.gammaAlpha = Convert.ToDouble(s, CultureInfo.InvariantCulture); break;
                        case "thresholdOffset": layer.thresholdOffset = Convert.ToDouble(s, CultureInfo.InvariantCulture); break;
                    }
                }
                lstLayers.Add(layer);
            }
            return true;
        }

        public void WriteToXML(ref string sXMLString)
        {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true };
            var sb = new System.Text.StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                writer.WriteStartElement("LayerData");
                foreach (Layer layer in lstLayers)
                {
                    writer.WriteStartElement("Layer");
                    writer.WriteElementString("name", layer.name);
                    writer.WriteElementString("bCMYK", layer.bCMYK.ToString());
                    writer.WriteElementString("bHasWhite", layer.bHasWhite.ToString());
                    writer.WriteElementString("alphaEnabled", layer.alphaEnabled.ToString());
                    writer.WriteElementString("clearEnabled", layer.clearEnabled.ToString());
                    writer.WriteElementString("bInkRemovalEnabled", layer.bInkRemovalEnabled.ToString());
                    writer.WriteElementString("useAlpha", layer.useAlpha.ToString());
                    writer.WriteElementString("whiteUsage", layer.whiteUsage.ToString());
                    writer.WriteElementString("gammaAlpha", layer.gammaAlpha.ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("thresholdOffset", layer.thresholdOffset.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            sXMLString = sb.ToString();
        }
    }

    /// <summary>
    /// One layer's settings; properties, because the window binds to them.
    /// </summary>
    public class Layer
    {
        public enum WHITE_USAGE { WU_UNDERBASE, WU_HIGHLIGHT, WU_UNDERBASE_COVERAGE, WU_UNDERBASE_HIGHLIGHT }

        public string name { get; set; } = "";
        public bool alphaEnabled { get; set; }
        public bool bCMYK { get; set; }
        public bool bHasWhite { get; set; }
        public bool bInkRemovalEnabled { get; set; }
        public bool clearEnabled { get; set; }
        public int useAlpha { get; set; }
        public int whiteUsage { get; set; } = -1;
        public double gammaAlpha { get; set; }
        public double thresholdOffset { get; set; }

        public override string ToString() { return name; }
    }

    /// <summary>
    /// One combo box entry: the text shown and the value stored.
    /// </summary>
    public class CmbChoice
    {
        public string sDisplay { get; set; }
        public int value { get; set; }
    }
}
