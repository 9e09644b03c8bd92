using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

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

    /// <summary>
    /// The serialization attributes found on one type, field or property.
    /// </summary>
    public class AttributeHelper {
        /// <summary>
        /// Reads the serialization attributes declared on the member itself, not inherited ones.
        /// </summary>
        public AttributeHelper(MemberInfo member) {
            Member = (SerializeMember)Attribute.GetCustomAttribute(member, typeof(SerializeMember), false);
            BaseClass = (SerializeBaseClass)Attribute.GetCustomAttribute(member, typeof(SerializeBaseClass), false);
            BaseCollection = (SerializeBaseCollection)Attribute.GetCustomAttribute(member, typeof(SerializeBaseCollection), false);
            Members = (SerializeMembers)Attribute.GetCustomAttribute(member, typeof(SerializeMembers), false);
        }

        /// <summary>
        /// The [SerializeMember] attribute, or null when the member has none.
        /// </summary>
        public SerializeMember Member { get; }

        /// <summary>
        /// The [SerializeBaseClass] attribute, or null when the member has none.
        /// </summary>
        public SerializeBaseClass BaseClass { get; }

        /// <summary>
        /// The [SerializeBaseCollection] attribute, or null when the member has none.
        /// </summary>
        public SerializeBaseCollection BaseCollection { get; }

        /// <summary>
        /// The [SerializeMembers] attribute, or null when the member has none.
        /// </summary>
        public SerializeMembers Members { get; }
    }

    /// <summary>
    /// Writes an object graph as XML and reads it back, following the attributes of Attributes.cs:
    /// fields by default (FieldCaller.IsSerializable), [SerializeMember] to add or drop a member,
    /// [SerializeMembers] for the member kinds of a class, [SerializeBaseClass] to go on into the
    /// base class, [SerializeBaseCollection] for the items of a collection class. An object whose
    /// type is not the declared one keeps its type in a "type" attribute.
    /// </summary>
    public class Serializer<T> {
        readonly SerializerSettings Settings = new SerializerSettings();

        /// <summary>
        /// Writes o as an indented XML fragment whose root element is named after T.
        /// </summary>
        public string Serialize(T o) {
            XElement root = new XElement(typeof(T).Name, "");
            Write(new SerializingElement(root), o, typeof(T));
            // Line breaks inside values are written as character references, so they read back as
            // they were.
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, NewLineHandling = NewLineHandling.Entitize }))
                root.WriteTo(writer);
            return xml.ToString();
        }

        /// <summary>
        /// Reads back an object written by Serialize, keeping the white space of the values.
        /// </summary>
        public T Deserialize(string xml) {
            return (T)Read(new SerializingElement(XElement.Parse(xml, LoadOptions.PreserveWhitespace)), typeof(T));
        }

        static bool IsText(Type t) {
            return t.IsPrimitive || t.IsEnum || t == typeof(string);
        }

        static Type Generic(Type t, Type definition) {
            return t.GetInterfaces().Concat(new[] { t }).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }

        static AttributeHelper Helper<K>(Dictionary<K, AttributeHelper> cache, K member) where K : MemberInfo {
            AttributeHelper helper;
            if (!cache.TryGetValue(member, out helper)) {
                helper = new AttributeHelper(member);
                cache[member] = helper;
            }
            return helper;
        }

        /// <summary>
        /// The members to write for type t, from t down its base classes as far as
        /// [SerializeBaseClass] allows; framework classes are never entered.
        /// </summary>
        IEnumerable<MemberInfo> Members(Type t) {
            bool collection = Generic(t, typeof(ICollection<>)) != null;
            for (Type c = t; c != null && !c.FullName.StartsWith("System."); c = c.BaseType) {
                AttributeHelper type = Helper(SerializerCache.TypeAttributeCache, c);
                MemberTypes level = Settings.MemberFlags;
                if (type.Members != null) {
                    level = type.Members.SerializeMemberLevel;
                } else if (collection) {
                    level = Settings.CollectionMemberFlags;
                }
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    SerializeMember mark = Helper(SerializerCache.FieldAttributeCache, f).Member;
                    if (mark != null) {
                        if (mark.Serialize)
                            yield return f;
                    } else if ((level & MemberTypes.Fields) != 0 && FieldCaller.IsSerializable(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) {
                        yield return f;
                    }
                }
                IEnumerable<PropertyInfo> properties;
                if (!SerializerCache.PropertiesCache.TryGetValue(c, out properties)) {
                    properties = c.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToList();
                    SerializerCache.PropertiesCache[c] = properties;
                }
                foreach (PropertyInfo p in properties) {
                    SerializeMember mark = Helper(SerializerCache.PropertyAttributeCache, p).Member;
                    if (mark != null) {
                        if (mark.Serialize)
                            yield return p;
                    } else if ((level & MemberTypes.Properties) != 0 && p.GetGetMethod() != null) {
                        yield return p;
                    }
                }
                bool baseClass = Settings.SerializeBaseClass;
                if (type.BaseClass != null) {
                    baseClass = type.BaseClass.Serialize;
                }
                if (!baseClass)
                    break;
            }
        }

        bool ItemsSerialized(Type t) {
            AttributeHelper type = Helper(SerializerCache.TypeAttributeCache, t);
            return type.BaseCollection != null ? type.BaseCollection.Serialize : Settings.SerializeBaseCollection;
        }

        void Write(SerializingElement element, object o, Type declared) {
            if (o == null) {
                element.Add(new SerializingAttribute("null", "true"));
                return;
            }
            Type t = o.GetType();
            if (t != declared)
                element.Add(new SerializingAttribute("type", t.FullName));
            if (IsText(t)) {
                if (o is double) {
                    element.Value = ((double)o).ToString("R", CultureInfo.InvariantCulture);
                } else if (o is float) {
                    element.Value = ((float)o).ToString("R", CultureInfo.InvariantCulture);
                } else {
                    element.Value = Convert.ToString(o, CultureInfo.InvariantCulture);
                }
                return;
            }
            foreach (MemberInfo m in Members(t)) {
                FieldInfo f = m as FieldInfo;
                PropertyInfo p = m as PropertyInfo;
                SerializingElement child = new SerializingElement(XmlConvert.EncodeLocalName(m.Name));
                Write(child, f != null ? f.GetValue(o) : p.GetValue(o, null), f != null ? f.FieldType : p.PropertyType);
                element.Add(child);
            }
            Type dictionary = Generic(t, typeof(IDictionary<,>));
            Type collection = Generic(t, typeof(ICollection<>));
            if (collection != null && ItemsSerialized(t)) {
                foreach (object item in (System.Collections.IEnumerable)o) {
                    SerializingElement child = new SerializingElement("Item");
                    if (dictionary != null) {
                        Type[] kv = dictionary.GetGenericArguments();
                        SerializingElement key = new SerializingElement("Key"), value = new SerializingElement("Value");
                        Write(key, item.GetType().GetProperty("Key").GetValue(item, null), kv[0]);
                        Write(value, item.GetType().GetProperty("Value").GetValue(item, null), kv[1]);
                        child.Add(key);
                        child.Add(value);
                    } else {
                        Write(child, item, collection.GetGenericArguments()[0]);
                    }
                    element.Add(child);
                }
            }
        }

        static Type FindType(string name, Type declared) {
            Type t = declared.Assembly.GetType(name) ?? Type.GetType(name)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            if (t == null) {
                throw new TypeLoadException(name);
            }
            return t;
        }

        object Read(SerializingElement element, Type declared) {
            SerializingAttribute attribute = element.Attribute("null");
            if (attribute != null && attribute.Value == "true")
                return null;
            attribute = element.Attribute("type");
            Type t = attribute != null ? FindType(attribute.Value, declared) : declared;
            if (t.IsEnum)
                return Enum.Parse(t, element.Value);
            if (IsText(t))
                return Convert.ChangeType(element.Value, t, CultureInfo.InvariantCulture);
            object o = Activator.CreateInstance(t, true);
            // Members are matched by name, in order, so a base class field with the same name as
            // one of a derived class takes the next element of that name.
            Dictionary<string, Queue<SerializingElement>> children = new Dictionary<string, Queue<SerializingElement>>();
            foreach (SerializingElement child in element.Elements()) {
                if (!children.ContainsKey(child.Name))
                    children[child.Name] = new Queue<SerializingElement>();
                children[child.Name].Enqueue(child);
            }
            foreach (MemberInfo m in Members(t)) {
                Queue<SerializingElement> queue;
                if (!children.TryGetValue(XmlConvert.EncodeLocalName(m.Name), out queue) || queue.Count == 0)
                    continue;
                FieldInfo f = m as FieldInfo;
                PropertyInfo p = m as PropertyInfo;
                object value = Read(queue.Dequeue(), f != null ? f.FieldType : p.PropertyType);
                if (f != null)
                    f.SetValue(o, value);
                else
                    p.SetValue(o, value, null);
            }
            Type dictionary = Generic(t, typeof(IDictionary<,>));
            Type collection = Generic(t, typeof(ICollection<>));
            if (collection != null && ItemsSerialized(t)) {
                Type[] types = (dictionary ?? collection).GetGenericArguments();
                // The class's own Add is called, so a collection that hides Add keeps its rules.
                MethodInfo add = t.GetMethod("Add", types) ?? collection.GetMethod("Add");
                Queue<SerializingElement> items;
                if (children.TryGetValue("Item", out items)) {
                    foreach (SerializingElement item in items) {
                        if (dictionary != null) {
                            add.Invoke(o, new[] { Read(item.Element("Key"), types[0]), Read(item.Element("Value"), types[1]) });
                        } else {
                            add.Invoke(o, new[] { Read(item, types[0]) });
                        }
                    }
                }
            }
            return o;
        }
    }
}
