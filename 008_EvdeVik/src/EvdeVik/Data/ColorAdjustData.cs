/*
 * Holds ten integer color-adjustment settings and moves them to and from a small XML fragment. The
 * constructor sets the defaults. LoadFromXML overwrites only the settings whose child elements it
 * finds under a ColorAdjustData root. WriteToXML builds the matching fragment, so its output can
 * be read back by LoadFromXML, but only while the element names in both methods stay in step.
 */
using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.ServiceModel;
using System.Windows.Threading;

namespace EvdeVik.Data
{
    public class ColorAdjustData
    {
        public int CyanSlider { get; set; }
        public int MagentaSlider { get; set; }
        public int YellowSlider { get; set; }
        public int BlackSlider { get; set; }
        public int MaxInkSlider { get; set; }
        public int BrightnessSlider { get; set; }
        public int SaturationSlider { get; set; }
        public int ChromaSlider { get; set; }
        public int MergeSlider { get; set; }

        public int CorrectionType { get; set; }

        /// <summary>
        /// These defaults survive for any setting that LoadFromXML does not find, so MaxInkSlider
        /// stays 400 and CorrectionType stays 1 unless the XML names them.
        /// </summary>
        public ColorAdjustData()
        {
            CyanSlider = 0;
            MagentaSlider = 0;
            YellowSlider = 0;
            BlackSlider = 0;
            MaxInkSlider = 400;
            BrightnessSlider = 0;
            SaturationSlider = 0;
            ChromaSlider = 0;
            MergeSlider = 0;
            CorrectionType = 1;
        }

        /// <summary>
        /// Returns false only when the root element is missing or has another name. Malformed XML
        /// makes LoadXml throw XmlException, and non-numeric or empty element text makes
        /// Convert.ToInt32 throw FormatException; in that case the settings read earlier in the
        /// same call have already been changed.
        /// </summary>
        public bool LoadFromXML(string sXMLData)
        {
            bool fRetVal = false;  //assume failure until success

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sXMLData);
            XmlElement xel_Array = xmlDoc.DocumentElement;
            if ((xel_Array != null) && (xel_Array.Name == "ColorAdjustData"))
            {
                // Children with any other name are skipped. If a name repeats, the last one wins,
                // since each match overwrites the property.
                foreach (XmlNode node in xel_Array.ChildNodes)
                {
                    if (node.Name == "Cyan")
                    {
                        CyanSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "Magenta")
                    {
                        MagentaSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "Yellow")
                    {
                        YellowSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "Black")
                    {
                        BlackSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "MaxInk")
                    {
                        MaxInkSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "Brightness")
                    {
                        BrightnessSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "Saturation")
                    {
                        SaturationSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "Chroma")
                    {
                        ChromaSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "Merge")
                    {
                        MergeSlider = Convert.ToInt32(node.InnerXml);
                    }
                    else if (node.Name == "CorrectionType")
                    {
                        CorrectionType = Convert.ToInt32(node.InnerXml);
                    }
                }
                // Success does not mean anything was read: an empty <ColorAdjustData/> returns
                // true with every value unchanged.
                fRetVal = true;
            }

            return fRetVal;
        }



        /// <summary>
        /// WRITE DATA TO XML FORMAT
        /// </summary>
        public void WriteToXML(ref string sXMLString)
        {
            string sCyan = Convert.ToString(CyanSlider);
            string sMagenta = Convert.ToString(MagentaSlider);
            string sYellow = Convert.ToString(YellowSlider);
            string sBlack = Convert.ToString(BlackSlider);
            string sMaxInk = Convert.ToString(MaxInkSlider);
            string sBrightness = Convert.ToString(BrightnessSlider);
            string sSaturation = Convert.ToString(SaturationSlider);
            string sChroma = Convert.ToString(ChromaSlider);
            string sMerge = Convert.ToString(MergeSlider);
            string sCorrType = Convert.ToString(CorrectionType);

            // Plain assignment replaces whatever text the caller passed in through the ref
            // parameter, rather than appending to it.
            sXMLString = "   <ColorAdjustData>\r\n";

            // Each value is written as a bare integer, the form Convert.ToInt32 expects when
            // LoadFromXML reads it back.
            sXMLString += ("      <Cyan>" + sCyan + "</Cyan>\r\n");
            sXMLString += ("      <Magenta>" + sMagenta + "</Magenta>\r\n");
            sXMLString += ("      <Yellow>" + sYellow + "</Yellow>\r\n");
            sXMLString += ("      <Black>" + sBlack + "</Black>\r\n");
            sXMLString += ("      <MaxInk>" + sMaxInk + "</MaxInk>\r\n");
            sXMLString += ("      <Brightness>" + sBrightness + "</Brightness>\r\n");
            sXMLString += ("      <Saturation>" + sSaturation + "</Saturation>\r\n");
            sXMLString += ("      <Chroma>" + sChroma + "</Chroma>\r\n");
            sXMLString += ("      <Merge>" + sMerge + "</Merge>\r\n");
            sXMLString += ("      <CorrectionType>" + sCorrType + "</CorrectionType>\r\n");

            sXMLString += "   </ColorAdjustData>\r\n";
        }
    }
}
