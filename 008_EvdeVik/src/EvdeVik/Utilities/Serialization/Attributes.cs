/*
 * Marker attributes that the serializer reads to include or exclude members, walk into base
 * classes or collection items, and choose which member kinds a class writes. The parameterless
 * constructors switch serialization on. SerializeMembers is the exception: it defaults to fields
 * only.
 */
using System;
using System.Reflection;

namespace EvdeVik.Utilities.Serialization {

    [AttributeUsageAttribute(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event)]
    public class SerializeMember : Attribute {
        /// <summary>
        /// Marking a member with this form includes it even when its kind is not serialized by
        /// default; passing false excludes it.
        /// </summary>
        public SerializeMember() {
            Serialize = true;
        }

        public SerializeMember(bool serialize) {
            Serialize = serialize;
        }

        public bool Serialize { get; set; }
    }

    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class SerializeBaseCollection : Attribute {
        public SerializeBaseCollection() {
            Serialize = true;
        }

        public SerializeBaseCollection(bool serialize) {
            Serialize = serialize;
        }

        public bool Serialize { get; set; }
    }

    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class SerializeBaseClass : Attribute {
        public SerializeBaseClass() {
            Serialize = true;
        }

        public SerializeBaseClass(bool serialize) {
            Serialize = serialize;
        }

        public bool Serialize { get; set; }
    }

    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class SerializeMembers : Attribute {
        public SerializeMembers() {
            // MemberTypes is a flags enum, so several kinds can be combined, for example fields
            // together with properties.
            SerializeMemberLevel = MemberTypes.Fields;
        }

        public SerializeMembers(MemberTypes e) {

            SerializeMemberLevel = e;
        }
        public MemberTypes SerializeMemberLevel { get; set; }
    }
}
