/*
 * Loads colour objects from a CxF file into m_CxFColors and writes that list back out as a new CxF
 * document. The constructor fixes the path and records whether the file existed at that moment.
 * LoadColorsFromFile resets the shared culture detection of CxFColorObject, then hands each Object
 * element to ReadCxFObjectNode, merging objects that share a name. SaveToFile rebuilds the whole
 * document from the list, so anything in the file that the list does not hold is not kept. It also
 * adds the one colour specification that the written Lab values point to.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Linq;

namespace EvdeVik.CxFColors
{
    public class CxFFile
    {
        private string FilePath = "";
        /// <summary>
        /// Set only in the constructor, so a file created after construction is not loaded.
        /// </summary>
        private bool FileExists;
        public List<CxFColorObject> m_CxFColors;

        private const string namespaceURI = "http://colorexchangeformat.com/CxF3-core";

        public CxFFile(string file_path)
        {
            FilePath = file_path;
            if (File.Exists(file_path))
            {
                FileExists = true;
            }
            m_CxFColors = new List<CxFColorObject>();
        }

        public void LoadColorsFromFile()
        {
            if (FileExists == false)
                return;

            m_CxFColors.Clear();

            // Resetting here makes each load detect its own decimal style instead of reusing the
            // previous file's.
            CxFColorObject.cultureFlag = false;

            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources that the document refers to are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.Load(FilePath);

            XmlNode root = doc.DocumentElement;
            XmlNamespaceManager xmlns_uri = new XmlNamespaceManager(doc.NameTable);

            xmlns_uri.AddNamespace("def", "http://schemas.microsoft.com/collection/metadata/2009");
            xmlns_uri.AddNamespace("cc", namespaceURI);

            // Matches every element whose local name is Object, at any depth and in any namespace.
            // Each must carry a Name attribute, and also an Id when its name is new, or reading it
            // throws.
            var foundNodes = root.SelectNodes("//*[local-name()='Object']", xmlns_uri);
            foreach (XmlNode objNode in foundNodes)
            {
                string CxFColorName = objNode.Attributes.GetNamedItem("Name").Value;

                var FindExistingColor = from color in m_CxFColors
                                        where color.ColorName == CxFColorName
                                        select color;
                CxFColorObject NewColor;

                // A repeated name reuses the earlier, already valid object. That object is removed
                // and read into again, so its values append, and it goes back at the end only if
                // it is still valid. It keeps its first ID.
                if (FindExistingColor.Count() > 0)
                {
                    NewColor = FindExistingColor.First();
                    m_CxFColors.Remove(NewColor);
                }
                else
                {
                    NewColor = new CxFColorObject();
                    NewColor.ColorName = CxFColorName;
                    NewColor.ColorID = objNode.Attributes.GetNamedItem("Id").Value;
                }

                NewColor.ReadCxFObjectNode(objNode, ref xmlns_uri);
                if (NewColor.HasValidColorValues())
                {
                    m_CxFColors.Add(NewColor);
                }
            }
        }

        /// <summary>
        /// Appends the objects themselves, without checking names, so duplicate names are kept.
        /// </summary>
        public void AddColorsToFile(ref List<CxFColorObject> CxF_Colors)
        {
            m_CxFColors.AddRange(CxF_Colors);
        }

        /// <summary>
        /// Builds the single ColorSpecification with Id CS0 that every ColorCIELab written by
        /// AppendCxFObjectNode refers to. Its illuminant, observer, geometry and device values are
        /// fixed.
        /// </summary>
        private void ConstructColorSpecificationCollectionNode(ref XmlNode ColorSpecsCollection)
        {
            XmlDocument doc = ColorSpecsCollection.OwnerDocument;

            XmlElement ColorSpecification = doc.CreateElement("cc", "ColorSpecification", namespaceURI);
            ColorSpecification.SetAttribute("Id", "CS0");

            // Construct TristimulusSpec node...
            {
                XmlNode xyz_node = doc.CreateNode(XmlNodeType.Element, "cc", "TristimulusSpec", namespaceURI);

                XmlNode illuminant_node = doc.CreateNode(XmlNodeType.Element, "cc", "Illuminant", namespaceURI);
                illuminant_node.InnerText = "D50";
                xyz_node.AppendChild(illuminant_node);

                XmlNode observer_node = doc.CreateNode(XmlNodeType.Element, "cc", "Observer", namespaceURI);
                observer_node.InnerText = "2_Degree";
                xyz_node.AppendChild(observer_node);

                XmlNode method_node = doc.CreateNode(XmlNodeType.Element, "cc", "Method", namespaceURI);
                method_node.InnerText = "E308_Table6";
                xyz_node.AppendChild(method_node);

                ColorSpecification.AppendChild(xyz_node);
            }

            // Construct MeasurementSpec node...
            {
                XmlNode spectral_node = doc.CreateNode(XmlNodeType.Element, "cc", "MeasurementSpec", namespaceURI);

                XmlNode measurementType_node = doc.CreateNode(XmlNodeType.Element, "cc", "MeasurementType", namespaceURI);
                measurementType_node.InnerText = "Spectrum_Reflectance";
                spectral_node.AppendChild(measurementType_node);

                {
                    XmlNode geometryType_node = doc.CreateNode(XmlNodeType.Element, "cc", "GeometryChoice", namespaceURI);

                    XmlNode singleAngle_node = doc.CreateNode(XmlNodeType.Element, "cc", "SingleAngle", namespaceURI);
                    XmlNode singleAngleConfig_node = doc.CreateNode(XmlNodeType.Element, "cc", "SingleAngleConfiguration", namespaceURI);
                    XmlNode illuminationAngle_node = doc.CreateNode(XmlNodeType.Element, "cc", "IlluminationAngle", namespaceURI);
                    XmlNode measurementAngle_node = doc.CreateNode(XmlNodeType.Element, "cc", "MeasurementAngle", namespaceURI);

                    singleAngleConfig_node.InnerText = "Annular";
                    illuminationAngle_node.InnerText = "45";
                    measurementAngle_node.InnerText = "0.0";

                    singleAngle_node.AppendChild(singleAngleConfig_node);
                    singleAngle_node.AppendChild(illuminationAngle_node);
                    singleAngle_node.AppendChild(measurementAngle_node);

                    geometryType_node.AppendChild(singleAngle_node);

                    spectral_node.AppendChild(geometryType_node);
                }

                XmlNode calibrationStandard_node = doc.CreateNode(XmlNodeType.Element, "cc", "CalibrationStandard", namespaceURI);
                calibrationStandard_node.InnerText = "XRGA";
                spectral_node.AppendChild(calibrationStandard_node);

                XmlNode device_node = doc.CreateNode(XmlNodeType.Element, "cc", "Device", namespaceURI);
                XmlNode deviceFilter_node = doc.CreateNode(XmlNodeType.Element, "cc", "DeviceFilter", namespaceURI);
                deviceFilter_node.InnerText = "Filter_UVExcluded";
                device_node.AppendChild(deviceFilter_node);
                spectral_node.AppendChild(device_node);

                ColorSpecification.AppendChild(spectral_node);
            }

            ColorSpecsCollection.AppendChild(ColorSpecification);
        }

        public void SaveToFile()
        {
            // Only an empty path stops saving. Unlike loading, the file need not exist; it is
            // created or overwritten.
            if (FilePath.Length == 0)
                return;

            XmlDocument doc = new XmlDocument();
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(doc.NameTable);
            xmlnsManager.AddNamespace("cc", namespaceURI);
            xmlnsManager.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(declaration);

            XmlElement cxf = doc.CreateElement("cc", "CxF", namespaceURI);
            doc.AppendChild(cxf);

            XmlNode resources = doc.CreateNode(XmlNodeType.Element, "cc", "Resources", namespaceURI);
            cxf.AppendChild(resources);

            XmlNode object_col = doc.CreateNode(XmlNodeType.Element, "cc", "ObjectCollection", namespaceURI);
            resources.AppendChild(object_col);

            // Starts at 1, so the first object without an ID is written as EXC_1 and later ones
            // count up.
            int nXCID = 1;
            foreach (CxFColorObject CxF_Object in m_CxFColors)
            {
                CxF_Object.AppendCxFObjectNode(object_col, ref nXCID);
            }

            // Appended after the objects, so ObjectCollection comes before
            // ColorSpecificationCollection under Resources.
            XmlNode colorspec_col = doc.CreateNode(XmlNodeType.Element, "cc", "ColorSpecificationCollection", namespaceURI);
            ConstructColorSpecificationCollectionNode(ref colorspec_col);
            resources.AppendChild(colorspec_col);

            doc.Save(FilePath);
        }
    }
}
