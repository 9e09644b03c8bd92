using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Collections.ObjectModel;
using System.Globalization;

namespace EvdeVik.Utilities
{
    public class XmlAttributePair
    {

        public String Name;
        public String Value;

        public XmlAttributePair(String name, String value)
        {
            Name = name;
            Value = value;
        }

        public XmlAttribute MakeAttribute(XmlDocument xdoc)
        {
            // A null Name throws NullReferenceException here rather than this XmlException.
            if (Name.Length == 0)
            {
                throw new XmlException("Improper use of attribute during node creation.  Must provide at least a name");
            }
            XmlAttribute xatt = xdoc.CreateAttribute(Name);
            xatt.Value = Value;
            return xatt;
        }
    }

    public class XmlStringReaderWriter
    {
        public XmlReadValueDelegate Read;
        public XmlWriteValueDelegate Write;

        public XmlStringReaderWriter(XmlReadValueDelegate read, XmlWriteValueDelegate write)
        {
            Read = read;
            Write = write;
        }
    }

    public static class XmlStringSerializerHelper
    {

        /// <summary>
        /// Saving builds the root through o.WriteXml and renders only that element, with no
        /// declaration; loading feeds the root element to ReadXml. Any error is written to the
        /// console and swallowed, so on failure xmlstring keeps its old value.
        /// </summary>
        public static void Serialize(IXmlStringSerializer o, ref String xmlstring, Boolean loading)
        {
            try
            {
                if (!loading)
                {
                    XmlDocument xdoc = new XmlDocument();
                    XmlElement node = o.WriteXml(xdoc, o.GetType().ToString());
                    // The document starts out empty, so DocumentElement is null and this inserts
                    // the root as the first child.
                    xdoc.InsertBefore(node, xdoc.DocumentElement);
                    TextWriter tw = new StringWriter();
                    XmlTextWriter xw = new XmlTextWriter(tw);
                    xdoc.FirstChild.WriteTo(xw);
                    xw.Close();
                    tw.Close();
                    xmlstring = (tw.ToString());
                }
                else
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(xmlstring);
                    o.ReadXml(xdoc.DocumentElement);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// serialize an object out to a file
        /// </summary>
        /// <param name="o">the object</param>
        /// <param name="filepath">the filepath</param>
        /// <param name="loading">load the object from the file or save the object</param>
        public static void SerializeFile(IXmlStringSerializer o, String filepath, Boolean loading)
        {
            String xml = "";
            if (loading)
            {
                // A missing file throws here, outside the try in Serialize.
                xml = System.IO.File.ReadAllText(filepath);
            }
            Serialize(o, ref xml, loading);
            if (!loading && xml.Length > 0)
            {
                // The XML declaration comes from WriteStartDocument and the body is written raw;
                // after a failed Serialize the file is left untouched.
                XmlWriter xw = XmlWriter.Create(filepath);
                xw.WriteStartDocument();

                xw.WriteRaw(xml);
                xw.Flush();
                xw.Close();
            }
        }


        /// <summary>
        /// add a node to the document, and specify the value of that node
        /// ie. <key>value</key> where key is the name param and value is the value param
        /// </summary>
        /// <param name="xdoc">The xmldocument</param>
        /// <param name="node">the node to get the new node</param>
        /// <param name="tag">the xml tag name for the new node</param>
        /// <param name="value">the value of the new node</param>
        public static void AddNode(XmlDocument xdoc, XmlNode node, String tag, Object value)
        {
            XmlElement subnode = xdoc.CreateElement(tag);

            // A null value throws; Double values are written with the invariant culture to match
            // the Double reader.
            subnode.InnerText = value is Double d ? d.ToString(CultureInfo.InvariantCulture) : value.ToString();
            node.AppendChild(subnode);

        }

        public static void AddNode(XmlNode node, XmlNode childnode)
        {
            node.AppendChild(childnode);
        }

        /// <summary>
        /// add a node to the document, and specify the value of that node
        /// ie. <key>value</key> where key is the name param and value is the value param. 
        /// but with any element attributes
        /// ie. <key att1="attvalue1" att2="attvalue2">value</key> where key is the name param and value is the value param, and attributes are provided
        /// </summary>
        /// <param name="xdoc">The xmldocument</param>
        /// <param name="node">the node to get the new node</param>
        /// <param name="tag">the xml tag name for the new node</param>
        /// <param name="value">the value of the new node</param>
        /// <param name="attributes">pair The element attributes...pairs of name=value</param>
        public static void AddNode(XmlDocument xdoc, XmlNode node, String tag, String value, params XmlAttributePair[] attributes)
        {
            XmlElement subnode = xdoc.CreateElement(tag);

            subnode.InnerText = value;

            foreach (XmlAttributePair pair in attributes)
            {
                subnode.Attributes.Append(pair.MakeAttribute(xdoc));
            }
            node.AppendChild(subnode);

        }

        /// <summary>
        /// add a node to the document, and specify the value of that node as an XmlSerializable object.
        /// ie. <key><o.WriteXml>..stuff inside XmlSerializable object...<o.WriteXml></key>
        /// </summary>
        /// <param name="xdoc">The xmldocument</param>
        /// <param name="node">the node to get the new node</param>
        /// <param name="tag">the xml tag name for the new node</param>
        /// <param name="obj">the XmlSerializable object</param>
        public static void AddNode(XmlDocument xdoc, XmlNode node, String tag, IXmlStringSerializer obj)
        {
            node.AppendChild(obj.WriteXml(xdoc, tag));
        }

        /// <summary>
        /// add a node to the document, and specify the value of that node as an XmlSerializable object.
        /// ie. <key att="value"><o.WriteXml>..stuff inside XmlSerializable object...<o.WriteXml></key>
        /// </summary>
        /// <param name="xdoc">The xmldocument</param>
        /// <param name="node">the node to get the new node</param>
        /// <param name="tag">the xml tag name for the new node</param>
        /// <param name="obj">the XmlSerializable object</param>
        /// <param name="attributes">pair The element attributes...pairs of name=value</param>
        public static void AddNode(XmlDocument xdoc, XmlNode node, String tag, IXmlStringSerializer obj, params XmlAttributePair[] attributes)
        {
            XmlElement newNode = obj.WriteXml(xdoc, tag);
            foreach (XmlAttributePair pair in attributes)
            {
                newNode.Attributes.Append(pair.MakeAttribute(xdoc));
            }
            node.AppendChild(newNode);
        }

        public static void GetValue(XmlNode node, out Boolean value)
        {
            // Accepts only "True" or "False" in any case; other text throws FormatException.
            value = System.Convert.ToBoolean(node.InnerText);
        }

        public static void GetValue(XmlNode node, out String value)
        {
            value = node.InnerText;
        }
        public static void GetValue(XmlNode node, out Double value)
        {
            // A failed parse is ignored and leaves value at 0.
            Double.TryParse(node.InnerText,
                  NumberStyles.Any,
                  CultureInfo.InvariantCulture,
                  out value);
        }

        public static void GetValue(XmlNode node, out int value)
        {
            value = System.Convert.ToInt32(node.InnerText);
        }

        public static void GetValue(XmlNode node, out long value)
        {
            value = System.Convert.ToInt64(node.InnerText);
        }

        public static void GetValue(XmlNode node, out uint value)
        {
            value = System.Convert.ToUInt32(node.InnerText);
        }

        public static void GetValue(XmlNode node, IXmlStringSerializer value)
        {
            value.ReadXml(node);
        }


        /// <summary>
        /// Read the xml node child list using the dictionary reader delegates
        /// </summary>
        /// <param name="node">the xml node with child nodes to read in</param>
        /// <param name="readwritedelegates">the dictionary containing all the read delegates</param>
        public static void ReadNodes(XmlNode node, HybridDictionary readwritedelegates)
        {
            // Children with no registered name, and readers that throw, are skipped without
            // notice; the delegates are looked up by element name, case-sensitively.
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    if (readwritedelegates.Contains(child.Name))
                        if ((readwritedelegates[child.Name] as XmlStringReaderWriter).Read != null)
                            (readwritedelegates[child.Name] as XmlStringReaderWriter).Read(child);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Write the nodes of the readwritedelegates onto the node
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="node"></param>
        /// <param name="readwritedelegates"></param>
        public static void WriteNodes(XmlDocument xdoc, XmlNode node, HybridDictionary readwritedelegates)
        {
            // Each entry writes under its key as the tag name; a failed writer is skipped, so its
            // node is silently left out.
            foreach (System.Collections.DictionaryEntry pair in readwritedelegates)
            {
                try
                {
                    XmlStringReaderWriter RWFuncs = (pair.Value as XmlStringReaderWriter);
                    if (RWFuncs.Write != null)
                        RWFuncs.Write(xdoc, node, pair.Key.ToString());
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// Get an attribute from a node
        /// </summary>
        /// <param name="node">the node</param>
        /// <param name="attribute">the attribute to get the value from</param>
        /// <param name="value">the value of the attribute</param>
        public static void GetAttribute(XmlNode node, String attribute, out String value)
        {
            // Throws when the attribute is missing; a node with no attribute collection, such as a
            // text node, gives null here and throws NullReferenceException.
            foreach (XmlNode att in node.Attributes)
            {
                if (att.Name == attribute)
                {
                    value = att.Value;
                    return;
                }
            }

            throw new XmlException(String.Format("invalid syntax: expected attribute of name {0}", attribute));
        }

        public static XmlAttribute CreateAttribute(XmlDocument xdoc, String attribute, String value)
        {
            XmlAttribute xatt = xdoc.CreateAttribute(attribute);
            xatt.Value = value;
            return xatt;
        }

    }


    public class XmlStringCollection : ObservableCollection<String>, IXmlStringSerializer
    {
        public void ReadXml(XmlNode node)
        {
            // Reading replaces the contents, keeping the child order and ignoring the child
            // element names.
            Clear();
            foreach (XmlNode child in node.ChildNodes)
            {
                this.Add(child.InnerText);
            }
        }

        public XmlElement WriteXml(XmlDocument xdoc, String tag)
        {
            XmlElement returnNode = xdoc.CreateElement(tag);
            foreach (String String in this)
            {
                XmlStringSerializerHelper.AddNode(xdoc, returnNode, "Value", String);
            }
            return returnNode;
        }

        public void Serialize(ref String xmlstring, Boolean loading)
        {
            throw new Exception("The method or operation is not implemented.");
        }

    }

    public class XmlDoubleCollection : ObservableCollection<Double>, IXmlStringSerializer
    {

        public XmlDoubleCollection() : base() { }
        public XmlDoubleCollection(int initsize)
        {
            while (initsize-- > 0)
            {
                this.Add(0);
            }
        }

        /// <summary>
        /// The new keyword hides the base Clear only for calls made through this type; callers
        /// using a base reference still reach ObservableCollection.Clear.
        /// </summary>
        protected new void Clear()
        {
            base.Clear();
        }

        public void ReadXml(XmlNode node)
        {
            this.Clear();
            foreach (XmlNode child in node.ChildNodes)
            {
                // Unparsable entries become 0 rather than being skipped, so positions stay
                // aligned.
                Double.TryParse(child.InnerText,
                    NumberStyles.Any,
                    CultureInfo.InvariantCulture,
                    out Double value);
                this.Add(value);
            }

            // The collection is padded to four values, but more than four are kept as read.
            if (this.Count != 4)
            {
                while (this.Count < 4)
                {
                    this.Add(0);
                }
            }
        }

        public XmlElement WriteXml(XmlDocument xdoc, String tag)
        {
            XmlElement returnNode = xdoc.CreateElement(tag);
            // Writing pads the collection itself to four zeros when it's short, which changes the
            // object and raises change notifications.
            while (this.Count < 4)
            {
                this.Add(0);
            }

            foreach (Double Double in this)
            {
                XmlStringSerializerHelper.AddNode(xdoc, returnNode, "Value", Double);
            }
            return returnNode;
        }


        public void Serialize(ref String xmlstring, Boolean loading)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
