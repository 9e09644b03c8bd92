/*
 * Holds one colour's named values per colour space, reads them from a CxF Object element and
 * writes them back as one. ReadCxFObjectNode sorts the element's Lab and device children into five
 * lists of (name, value) pairs through LoadColorValues. LoadColorValues parses text with a decimal
 * style it detects once and keeps in static fields that every instance shares until a caller
 * resets cultureFlag. HasValidColorValues decides whether a read colour is worth keeping, and
 * AppendCxFObjectNode writes only the lists whose sizes match a full colour. Equality walks all
 * names and lists, while ordering uses the ID alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace EvdeVik.CxFColors
{
    public class CxFColorObject : IEquatable<CxFColorObject>, IComparable<CxFColorObject>
    {
        /// <summary>
        /// Each list keeps its pairs in document order: the element or spot name, then its value.
        /// Reading only appends, so a second read into the same object makes the lists longer.
        /// </summary>
        public List<Tuple<string, decimal>> ColorValuesLAB;
        public List<Tuple<string, decimal>> ColorValuesFogra;
        public List<Tuple<string, decimal>> ColorValuesCMYK;
        /// <summary>
        /// Holds the ColorCMYKPlusN channels, including spot entries named by their Name text. The
        /// list is read and counted but never written by AppendCxFObjectNode.
        /// </summary>
        public List<Tuple<string, decimal>> ColorValuesCMYKN;
        public List<Tuple<string, decimal>> ColorValuesRGB;

        /// <summary>
        /// These fields are static, so detection is shared across all objects. Once this flag is
        /// true, later LoadColorValues calls keep importCultureType until
        /// CxFFile.LoadColorsFromFile sets the flag back to false.
        /// </summary>
        public static bool cultureFlag = false;
        public static CultureInfo importCultureType = new CultureInfo("en-US");

        private const string namespaceURI = "http://colorexchangeformat.com/CxF3-core";

        /// <summary>
        /// The colour spaces a caller picks, numbered as the codes of GetColorValuesString.
        /// </summary>
        public enum ColorSpace { LAB = 0, CMYK = 2, RGB = 3 }

        public CxFColorObject()
        {
            ColorName = "";
            ColorNameFogra = "";
            ColorID = "";

            ColorValuesLAB = new List<Tuple<string, decimal>>();
            ColorValuesFogra = new List<Tuple<string, decimal>>();
            ColorValuesCMYK = new List<Tuple<string, decimal>>();
            ColorValuesCMYKN = new List<Tuple<string, decimal>>();
            ColorValuesRGB = new List<Tuple<string, decimal>>();
        }

        public string ColorName { get; set; }
        public string ColorNameFogra { get; set; }
        public string ColorID { get; set; }

        /// <summary>
        /// The list lengths must match before anything else is compared. Names and IDs then compare
        /// ordinally, and each pair compares by name and decimal value, so 50.0 and 50 count as
        /// equal. Every check runs even after a mismatch, because the results are only and-ed
        /// together.
        /// </summary>
        public bool Equals(CxFColorObject other)
        {
            if (other == null) return false;
            if (ColorValuesLAB.Count != other.ColorValuesLAB.Count || ColorValuesFogra.Count != other.ColorValuesFogra.Count || ColorValuesCMYK.Count != other.ColorValuesCMYK.Count || ColorValuesCMYKN.Count != other.ColorValuesCMYKN.Count || ColorValuesRGB.Count != other.ColorValuesRGB.Count) return false;
            bool EqualityFound = true;

            EqualityFound &= this.ColorName.Equals(other.ColorName);
            EqualityFound &= this.ColorNameFogra.Equals(other.ColorNameFogra);
            EqualityFound &= this.ColorID.Equals(other.ColorID);
            for (int i = 0; i < ColorValuesLAB.Count; i++)
            {
                EqualityFound &= this.ColorValuesLAB[i].Equals(other.ColorValuesLAB[i]);
            }
            for (int i = 0; i < ColorValuesFogra.Count; i++)
            {
                EqualityFound &= this.ColorValuesFogra[i].Equals(other.ColorValuesFogra[i]);
            }
            for (int i = 0; i < ColorValuesCMYK.Count; i++)
            {
                EqualityFound &= this.ColorValuesCMYK[i].Equals(other.ColorValuesCMYK[i]);
            }
            for (int i = 0; i < ColorValuesCMYKN.Count; i++)
            {
                EqualityFound &= this.ColorValuesCMYKN[i].Equals(other.ColorValuesCMYKN[i]);
            }
            for (int i = 0; i < ColorValuesRGB.Count; i++)
            {
                EqualityFound &= this.ColorValuesRGB[i].Equals(other.ColorValuesRGB[i]);
            }

            return EqualityFound;
        }

        public int CompareTo(CxFColorObject compare_clr)
        {
            // A null value means that this object is greater.
            if (compare_clr == null)
                return 1;
            else
                return this.ColorID.CompareTo(compare_clr.ColorID);
        }

        /// <summary>
        /// Joins the values alone, dropping the names, each followed by "___" and formatted in the
        /// current culture. LAB 50, 10, -5 gives "50___10___-5___", and an empty list gives "".
        /// </summary>
        private string GetColorValuesStringFromList(ref List<Tuple<string, decimal>> ColorValues)
        {
            string strColorValues = "";

            ColorValues.ForEach(delegate (Tuple<string, decimal> colorValue)
            {
                strColorValues += Convert.ToString(colorValue.Item2) + "___";
            });

            return strColorValues;
        }

        /// <summary>
        /// Codes 1 (Fogra) and 4 (CMYKN) have no ColorSpace member. Any other unlisted code returns
        /// an empty string.
        /// </summary>
        public string GetColorValuesString(int nColorSpace)
        {
            string strColorValues = "";
            switch (nColorSpace)
            {
                case 0:
                    {
                        strColorValues = GetColorValuesStringFromList(ref ColorValuesLAB);
                    }
                    break;
                case 1:
                    {
                        strColorValues = GetColorValuesStringFromList(ref ColorValuesFogra);
                    }
                    break;
                case 2:
                    {
                        strColorValues = GetColorValuesStringFromList(ref ColorValuesCMYK);
                    }
                    break;
                case 3:
                    {
                        strColorValues = GetColorValuesStringFromList(ref ColorValuesRGB);
                    }
                    break;
                case 4:
                    {
                        strColorValues = GetColorValuesStringFromList(ref ColorValuesCMYKN);
                    }
                    break;
            }

            return strColorValues;
        }

        /// <summary>
        /// Only the first Name descendant and the first Percentage descendant count. Without a Name
        /// nothing is added, and without a Percentage the pair is added with 0.
        /// </summary>
        private void LoadColorValues_SpotColorNode(XmlNode SpotColorNode, ref List<Tuple<string, decimal>> ColorValues)
        {
            string name = "";
            decimal percent = 0;

            XmlNamespaceManager xmlns_SpotColor = new XmlNamespaceManager(SpotColorNode.OwnerDocument.NameTable);
            xmlns_SpotColor.AddNamespace("cc", namespaceURI);

            XmlNode nameNode = SpotColorNode.SelectSingleNode("descendant::cc:Name", xmlns_SpotColor);
            if (nameNode != null)
            {
                name = nameNode.InnerText;
                XmlNode percentageNode = SpotColorNode.SelectSingleNode("descendant::cc:Percentage", xmlns_SpotColor);
                if (percentageNode != null)
                {
                    percent = Convert.ToDecimal(percentageNode.InnerText, importCultureType);
                }
                ColorValues.Add(Tuple.Create(name, percent));
            }
        }

        /// <summary>
        /// Decimal style is detected from the first child whose text holds a "." or ",". A "."
        /// selects en-US and a "," selects fr-FR, so "50,5" parses as 50.5. Values with neither,
        /// such as "50", leave the flag unset, so the next call tries again. Throws if the node has no children.
        /// </summary>
        private void LoadColorValues(XmlNode node, ref List<Tuple<string, decimal>> ColorValues)
        {
            if (cultureFlag == false)
            {
                bool dp = false;
                bool comma = false;

                // A child's InnerText includes its descendants, so the Percentage text inside a
                // SpotColor can decide the style.
                XmlNode sampleNode = node.ChildNodes.Cast<XmlNode>().FirstOrDefault(c => c.InnerText.IndexOfAny(new[] { '.', ',' }) != -1) ?? node.ChildNodes[0];
                dp = sampleNode.InnerText.IndexOf('.') == -1 ? false : true;
                comma = sampleNode.InnerText.IndexOf(',') == -1 ? false : true;

                if (dp)
                {
                    importCultureType = new CultureInfo("en-US");
                    cultureFlag = true;
                }
                else if (comma)
                {
                    importCultureType = new CultureInfo("fr-FR");
                    cultureFlag = true;
                }
            }


            // The loop runs whether or not detection succeeded. While the flag is unset,
            // importCultureType keeps its last value, which is en-US from the static initializer
            // until a detection changes it.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.LocalName == "SpotColor")
                {
                    LoadColorValues_SpotColorNode(childNode, ref ColorValues);
                }
                else
                {
                    // Each non-spot child becomes (local name, parsed value), so <cc:L>50.5</cc:L>
                    // gives ("L", 50.5). Text that does not parse in the chosen culture throws.
                    ColorValues.Add(Tuple.Create(childNode.LocalName, Convert.ToDecimal(childNode.InnerText, importCultureType)));
                }
            }
        }

        /// <summary>
        /// xmlnsManager must bind the prefix cc to the CxF namespace. Only the first ColorValues
        /// and the first DeviceColorValues descendants are read, and their values are appended to
        /// the lists.
        /// </summary>
        public void ReadCxFObjectNode(XmlNode objNode, ref XmlNamespaceManager xmlnsManager)
        {
            XmlNode CieColorValuesNode = objNode.SelectSingleNode("descendant::cc:ColorValues", xmlnsManager);
            if (CieColorValuesNode != null)
            {
                var CieLABNodes = CieColorValuesNode.SelectNodes("descendant::cc:ColorCIELab", xmlnsManager);
                foreach (XmlNode labNode in CieLABNodes)
                {
                    // An unnamed Lab goes to ColorValuesLAB. A Name containing FOGRA in any letter
                    // case goes to ColorValuesFogra and becomes ColorNameFogra. Any other named
                    // Lab is skipped.
                    XmlAttribute LabSpaceNameAttr = (XmlAttribute)labNode.Attributes.GetNamedItem("Name");
                    if (LabSpaceNameAttr == null)
                    {
                        LoadColorValues(labNode, ref ColorValuesLAB);
                    }
                    else if (LabSpaceNameAttr.Value.ToUpper().Contains("FOGRA"))
                    {
                        LoadColorValues(labNode, ref ColorValuesFogra);
                        ColorNameFogra = LabSpaceNameAttr.Value;
                    }
                }
            }

            XmlNode DeviceColorValuesNode = objNode.SelectSingleNode("descendant::cc:DeviceColorValues", xmlnsManager);
            if (DeviceColorValuesNode != null)
            {
                // Only direct children are matched. RGB is matched on the qualified name, so
                // cc:ColorRGB is caught through the "RGB" it contains.
                foreach (XmlNode deviceNode in DeviceColorValuesNode.ChildNodes)
                {
                    if (deviceNode.LocalName == "ColorCMYKPlusN")
                    {
                        LoadColorValues(deviceNode, ref ColorValuesCMYKN);
                    }
                    else if (deviceNode.LocalName == "ColorCMYK")
                    {
                        LoadColorValues(deviceNode, ref ColorValuesCMYK);
                    }
                    else if (deviceNode.Name.Contains("RGB"))
                    {
                        LoadColorValues(deviceNode, ref ColorValuesRGB);
                    }
                }
            }
        }

        /// <summary>
        /// Exact sizes are required, except CMYKN, which needs more than four values. A colour read
        /// twice into the same object has six LAB values and fails unless another list qualifies.
        /// </summary>
        public bool HasValidColorValues()
        {
            return ((ColorValuesLAB.Count == 3) || (ColorValuesFogra.Count == 3) || (ColorValuesCMYK.Count == 4) || ColorValuesCMYKN.Count > 4 || (ColorValuesRGB.Count == 3));
        }

        /// <summary>
        /// Each pair becomes a cc element named by its first item. The value is written in en-US
        /// form, so 50.5 is always written as "50.5" whatever culture it was read in.
        /// </summary>
        private void CreateColorValuesNodes(ref XmlElement parentNode, ref List<Tuple<string, decimal>> ColorValues)
        {
            XmlDocument doc = parentNode.OwnerDocument;

            for (int i = 0; i < ColorValues.Count; ++i)
            {
                XmlNode lab = doc.CreateNode(XmlNodeType.Element, "cc", ColorValues[i].Item1, namespaceURI);
                lab.InnerText = ColorValues[i].Item2.ToString(new CultureInfo("en-US"));
                parentNode.AppendChild(lab);
            }
        }

        /// <summary>
        /// nXCID is the caller's counter and advances only when this object has no ID. A counter of
        /// 1 writes "EXC_1" and returns to the caller as 2.
        /// </summary>
        public void AppendCxFObjectNode(XmlNode ObjectCollection, ref int nXCID)
        {
            XmlDocument doc = ObjectCollection.OwnerDocument;

            XmlElement ColorObject = doc.CreateElement("cc", "Object", namespaceURI);
            ColorObject.SetAttribute("ObjectType", "Standard");
            ColorObject.SetAttribute("Name", ColorName);

            if (ColorID.Length > 0)
            {
                ColorObject.SetAttribute("Id", ColorID);
            }
            else
            {
                // No color ID is available, so construct a default color ID.
                ColorObject.SetAttribute("Id", "EXC_" + (nXCID++).ToString());
            }

            // Each block is written only if one of its lists has the full size, and CMYKN is never
            // written. Both Lab elements reference the CS0 specification that CxFFile.SaveToFile
            // adds.
            if (ColorValuesLAB.Count == 3 || ColorValuesFogra.Count == 3)
            {
                XmlElement ColorValues = doc.CreateElement("cc", "ColorValues", namespaceURI);

                if (ColorValuesLAB.Count == 3)
                {
                    XmlElement ColorCIELab = doc.CreateElement("cc", "ColorCIELab", namespaceURI);
                    ColorCIELab.SetAttribute("ColorSpecification", "CS0");

                    CreateColorValuesNodes(ref ColorCIELab, ref ColorValuesLAB);

                    ColorValues.AppendChild(ColorCIELab);
                }

                if (ColorValuesFogra.Count == 3)
                {
                    XmlElement ColorCIELab = doc.CreateElement("cc", "ColorCIELab", namespaceURI);
                    ColorCIELab.SetAttribute("Name", ColorNameFogra);
                    ColorCIELab.SetAttribute("ColorSpecification", "CS0");

                    CreateColorValuesNodes(ref ColorCIELab, ref ColorValuesFogra);

                    ColorValues.AppendChild(ColorCIELab);
                }

                ColorObject.AppendChild(ColorValues);
            }

            if (ColorValuesRGB.Count == 3 || ColorValuesCMYK.Count == 4)
            {
                XmlElement DeviceColorValues = doc.CreateElement("cc", "DeviceColorValues", namespaceURI);
                if (ColorValuesRGB.Count == 3)
                {
                    XmlElement ColorRGB = doc.CreateElement("cc", "ColorRGB", namespaceURI);

                    CreateColorValuesNodes(ref ColorRGB, ref ColorValuesRGB);

                    DeviceColorValues.AppendChild(ColorRGB);
                }

                if (ColorValuesCMYK.Count == 4)
                {
                    XmlElement ColorCMYK = doc.CreateElement("cc", "ColorCMYK", namespaceURI);

                    CreateColorValuesNodes(ref ColorCMYK, ref ColorValuesCMYK);

                    DeviceColorValues.AppendChild(ColorCMYK);
                }

                ColorObject.AppendChild(DeviceColorValues);
            }

            ObjectCollection.AppendChild(ColorObject);
        }
    }
}
