/*
 * Contract for types that read and write themselves as XML nodes or strings, plus single-value
 * read and write delegates.
 */
namespace EvdeVik.Utilities;

using System.Xml;

public interface IXmlStringSerializer
{
    void ReadXml(XmlNode node);
    XmlElement WriteXml(XmlDocument xdoc, string tag);
    void Serialize(ref string xmlstring, bool loading);
}

public delegate void XmlReadValueDelegate(XmlNode node);

public delegate void XmlWriteValueDelegate(XmlDocument xdoc, XmlNode node, string tag);
