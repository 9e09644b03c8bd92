using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace EvdeVik.Utilities.Serialization {
    public enum SerialDirection {
        Input,
        Output
    }
    /// <summary>
    /// Process-wide reflection caches shared by all serializer calls. These are plain Dictionaries
    /// with no locking, so concurrent use from several threads is not guarded.
    /// </summary>
    public class SerializerCache {
        public static Dictionary<Type, IEnumerable<PropertyInfo>> PropertiesCache { get; set; } = new Dictionary<Type, IEnumerable<PropertyInfo>>();
        public static Dictionary<FieldInfo, AttributeHelper> FieldAttributeCache { get; set; } = new Dictionary<FieldInfo, AttributeHelper>();
        public static Dictionary<Type, AttributeHelper> TypeAttributeCache { get; set; } = new Dictionary<Type, AttributeHelper>();
        public static Dictionary<PropertyInfo, AttributeHelper> PropertyAttributeCache { get; set; } = new Dictionary<PropertyInfo, AttributeHelper>();
    }

    /// <summary>
    /// Lightweight wrapper around an XAttribute.
    /// </summary>
    public class SerializingAttribute {
        /// <summary>
        /// Constructor for an XDocument attribute
        /// </summary>
        public SerializingAttribute(XAttribute innerAttribute) {
            // Store the XAttribute
            InnerAttribute = innerAttribute;
        }

        /// <summary>
        /// Constructor that instantiates the attribute from a string name and
        /// a string value. The attribute is assumed to not exist.
        /// </summary>
        public SerializingAttribute(string name, string value) {
            // Create the XAttribute
            InnerAttribute = new XAttribute(name, value);
        }

        /// <summary>
        /// The empty value gives an attribute with no text, not a missing one.
        /// </summary>
        public SerializingAttribute(string name) : this(name, "") {

        }

        /// <summary>
        /// An empty name is not a valid XName, so this throws at construction.
        /// </summary>
        public SerializingAttribute() : this("", "") {

        }

        /// <summary>
        /// Wraps the same XAttribute instance, so changes through either wrapper affect both.
        /// </summary>
        public SerializingAttribute(SerializingAttribute attribute) : this(attribute.InnerAttribute) {

        }

        /// <summary>
        /// The XAttribute wrapped by this class.
        /// </summary>
        public XAttribute InnerAttribute { get; set; }

        /// <summary>
        /// Access property for this XAttribute's Value property
        /// </summary>
        public string Value {
            get {
                // Throws NullReferenceException if InnerAttribute was set to null.
                return InnerAttribute.Value;
            }
            set {
                InnerAttribute.Value = value;
            }
        }

        /// <summary>
        /// ToString method that conveniently serializes the InnerAttribute
        /// </summary>
        public override string ToString() {
            return InnerAttribute.ToString();
        }
    }

    /// <summary>
    /// Lightweight wrapper around an XElement.
    /// </summary>
    public class SerializingElement {
        /// <summary>
        /// Constructor for an XDocument element
        /// </summary>
        public SerializingElement(XElement innerElement) {
            // Store the XElement
            InnerElement = innerElement;
        }

        /// <summary>
        /// Constructor that instantiates the element from a string name and
        /// a string value. The element is assumed to not exist in the xml
        /// document so nothing gets added to the tree (and the xml document
        /// isn't updated in-place).
        /// </summary> 
        public SerializingElement(string name, string value) {
            // Create the XElement
            InnerElement = new XElement(name, value);
        }

        /// <summary>
        /// The element starts with empty text content rather than no content.
        /// </summary>
        public SerializingElement(string name) : this(name, "") {

        }

        /// <summary>
        /// An empty name is not a valid XName, so this throws at construction.
        /// </summary>
        public SerializingElement() : this("", "") {

        }

        /// <summary>
        /// The XElement wrapped by this class.
        /// </summary>
        protected XElement InnerElement { get; set; }

        /// <summary>
        /// Access property for this XElement's Name property
        /// </summary>
        public string Name {
            get {
                return InnerElement.Name.ToString();
            }
            set {
                // A string converts implicitly to XName; an invalid name throws.
                InnerElement.Name = value;
            }
        }

        /// <summary>
        /// Access property for this XElement's Value property
        /// </summary>
        public string Value {
            get {
                return InnerElement.Value;
            }
            set {
                // Setting Value replaces all child nodes, child elements included.
                InnerElement.Value = value;
            }
        }

        /// <summary>
        /// Access property for this XElement's IsEmpty property
        /// </summary>
        public bool IsEmpty {
            get {
                // True only when the element has no content at all. An element holding an empty
                // string is not empty.
                return InnerElement.IsEmpty;
            }
        }

        /// <summary>
        /// This method wraps XElement's Attribute method (on the
        /// inner element) and returns an wrapped XAttribute object for the
        /// specified attribute name.
        /// </summary> 
        public SerializingAttribute Attribute(string name) {
            // Returns null when the attribute is absent, so callers must check before use.
            SerializingAttribute innerAttribute = null;
            XAttribute attr = InnerElement.Attribute(name);

            if (attr != null) {
                innerAttribute = new SerializingAttribute(attr);
            }

            return innerAttribute;
        }

        /// <summary>
        /// This method wraps XElement's Attributes method (on the
        /// inner element) and returns an enumerator of wrapped XAttribute objects
        /// for the specified attribute name;
        /// </summary> 
        public IEnumerable<SerializingAttribute> Attributes(string name) {
            // Copies the matches into a list now, so later changes to the tree do not change the
            // result.
            List<SerializingAttribute> innerAttributes = new List<SerializingAttribute>();

            IEnumerable<XAttribute> attrs = InnerElement.Attributes(name);
            foreach (var attr in attrs) {
                innerAttributes.Add(new SerializingAttribute(attr));
            }

            return innerAttributes;
        }

        /// <summary>
        /// This method wraps XElement's Attributes method (on the
        /// inner element) and returns an enumerator of all the wrapped XAttribute
        /// objects associated with this element.
        /// </summary> 
        public IEnumerable<SerializingAttribute> Attributes() {
            List<SerializingAttribute> innerAttributes = new List<SerializingAttribute>();

            IEnumerable<XAttribute> attrs = InnerElement.Attributes();
            foreach (var attr in attrs) {
                innerAttributes.Add(new SerializingAttribute(attr));
            }

            return innerAttributes;
        }

        /// <summary>
        /// This method wraps XElement's Element method (on the
        /// inner element) and returns an wrapped XElement object for the
        /// specified descendent name.
        /// </summary> 
        public SerializingElement Element(string name) {
            // Only direct children are searched, and null means no such child.
            SerializingElement innerDescendent = null;
            XElement desc = InnerElement.Element(name);

            if (desc != null) {
                innerDescendent = new SerializingElement(desc);
            }

            return innerDescendent;
        }

        /// <summary>
        /// This method wraps XElement's Elements method (on the
        /// inner element) and returns an enumerator of wrapped XElement objects
        /// for the specified descendent name;
        /// </summary> 
        public IEnumerable<SerializingElement> Elements(string name) {
            List<SerializingElement> innerDescendents = new List<SerializingElement>();

            IEnumerable<XElement> desc = InnerElement.Elements(name);
            foreach (var d in desc) {
                innerDescendents.Add(new SerializingElement(d));
            }

            return innerDescendents;
        }

        /// <summary>
        /// This method wraps XElement's Elements method (on the
        /// inner element) and returns an enumerator of all the wrapped XElement
        /// objects associated with this element.
        /// </summary> 
        public IEnumerable<SerializingElement> Elements() {
            List<SerializingElement> innerDescendents = new List<SerializingElement>();

            IEnumerable<XElement> desc = InnerElement.Elements();
            foreach (var d in desc) {
                innerDescendents.Add(new SerializingElement(d));
            }

            return innerDescendents;
        }

        /// <summary>
        /// Returns whether or not the inner element has any child elements.
        /// </summary> 
        public bool AreThereElemnents() {
            return InnerElement.Elements().Any();
        }

        /// <summary>
        /// This method wraps XElement's Add method (on the
        /// inner element).
        /// </summary> 
        public void Add(SerializingElement element) {
            // Adding an element that already has a parent makes LINQ to XML attach a copy, so
            // changes to the wrapper then miss the added node.
            InnerElement.Add(element.InnerElement);
        }

        /// <summary>
        /// This method wraps XElement's Add method (on the
        /// inner element). This override adds the supplied attribute.
        /// </summary> 
        public void Add(SerializingAttribute attribute) {
            // Adding a second attribute with the same name throws.
            InnerElement.Add(attribute.InnerAttribute);
        }

        public void Add(string s) {
            InnerElement.Add(new XText(s));
        }

        /// <summary>
        /// ToString that conveniently serializes the element
        /// </summary>
        /// <returns>a String of XML</returns>
        public override string ToString() {
            return InnerElement.ToString();
        }
    }

    public class SerializerSettings {
        public SerializerSettings(MemberTypes memberFlags, MemberTypes collectionMemberFlags,
        bool bSerializeBaseClass, bool bSerializeBaseCollection) {
            MemberFlags = memberFlags;
            CollectionMemberFlags = collectionMemberFlags;
            SerializeBaseClass = bSerializeBaseClass;
            this.SerializeBaseCollection = bSerializeBaseCollection;
        }

        /// <summary>
        /// By default only fields are serialized, collection members are not, base classes are
        /// skipped and base collections are included.
        /// </summary>
        public SerializerSettings() : this(MemberTypes.Fields, MemberTypes.None, false, true) {

        }

        public MemberTypes MemberFlags { get; set; }
        public MemberTypes CollectionMemberFlags { get; set; }
        public bool SerializeBaseClass { get; set; }
        public bool SerializeBaseCollection { get; set; }
    }
}

namespace EvdeVik.Utilities.Serialization {
    /// <summary>
    /// The serialization attributes found on one type, field or property.
    /// </summary>
    public class AttributeHelper {
        public AttributeHelper(MemberInfo member) {
            Member = (SerializeMember)Attribute.GetCustomAttribute(member, typeof(SerializeMember), false);
            BaseClass = (SerializeBaseClass)Attribute.GetCustomAttribute(member, typeof(SerializeBaseClass), false);
            BaseCollection = (SerializeBaseCollection)Attribute.GetCustomAttribute(member, typeof(SerializeBaseCollection), false);
            Members = (SerializeMembers)Attribute.GetCustomAttribute(member, typeof(SerializeMembers), false);
        }

        public SerializeMember Member { get; }
        public SerializeBaseClass BaseClass { get; }
        public SerializeBaseCollection BaseCollection { get; }
        public SerializeMembers Members { get; }
    }

    public class Serializer<T> {
        public string Serialize(T o) {
            throw new NotImplementedException();
        }

        public T Deserialize(string xml) {
            throw new NotImplementedException();
        }
    }
}
