using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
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
                    if (node.Name == "name")
                    {
                        layer.name = s;
                    }
                    else if (node.Name == "bCMYK")
                    {
                        layer.bCMYK = Convert.ToBoolean(s);
                    }
                    else if (node.Name == "bHasWhite")
                    {
                        layer.bHasWhite = Convert.ToBoolean(s);
                    }
                    else if (node.Name == "alphaEnabled")
                    {
                        layer.alphaEnabled = Convert.ToBoolean(s);
                    }
                    else if (node.Name == "clearEnabled")
                    {
                        layer.clearEnabled = Convert.ToBoolean(s);
                    }
                    else if (node.Name == "bInkRemovalEnabled")
                    {
                        layer.bInkRemovalEnabled = Convert.ToBoolean(s);
                    }
                    else if (node.Name == "useAlpha")
                    {
                        layer.useAlpha = Convert.ToInt32(s);
                    }
                    else if (node.Name == "whiteUsage")
                    {
                        layer.whiteUsage = Convert.ToInt32(s);
                    }
                    else if (node.Name == "gammaAlpha")
                    {
                        layer.gammaAlpha = Convert.ToDouble(s, CultureInfo.InvariantCulture);
                    }
                    else if (node.Name == "thresholdOffset")
                    {
                        layer.thresholdOffset = Convert.ToDouble(s, CultureInfo.InvariantCulture);
                    }
                }
                lstLayers.Add(layer);
            }
            return true;
        }

        public void WriteToXML(ref string sXMLString)
        {
            sXMLString = "<LayerData>\r\n";
            foreach (Layer layer in lstLayers)
            {
                sXMLString += "  <Layer>\r\n";
                // Only the name is free text, so only it is escaped.
                sXMLString += ("    <name>" + SecurityElement.Escape(layer.name) + "</name>\r\n");
                sXMLString += ("    <bCMYK>" + Convert.ToString(layer.bCMYK) + "</bCMYK>\r\n");
                sXMLString += ("    <bHasWhite>" + Convert.ToString(layer.bHasWhite) + "</bHasWhite>\r\n");
                sXMLString += ("    <alphaEnabled>" + Convert.ToString(layer.alphaEnabled) + "</alphaEnabled>\r\n");
                sXMLString += ("    <clearEnabled>" + Convert.ToString(layer.clearEnabled) + "</clearEnabled>\r\n");
                sXMLString += ("    <bInkRemovalEnabled>" + Convert.ToString(layer.bInkRemovalEnabled) + "</bInkRemovalEnabled>\r\n");
                sXMLString += ("    <useAlpha>" + Convert.ToString(layer.useAlpha) + "</useAlpha>\r\n");
                sXMLString += ("    <whiteUsage>" + Convert.ToString(layer.whiteUsage) + "</whiteUsage>\r\n");
                sXMLString += ("    <gammaAlpha>" + Convert.ToString(layer.gammaAlpha, CultureInfo.InvariantCulture) + "</gammaAlpha>\r\n");
                sXMLString += ("    <thresholdOffset>" + Convert.ToString(layer.thresholdOffset, CultureInfo.InvariantCulture) + "</thresholdOffset>\r\n");
                sXMLString += "  </Layer>\r\n";
            }
            sXMLString += "</LayerData>";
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
