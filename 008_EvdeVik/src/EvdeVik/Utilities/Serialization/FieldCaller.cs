/*
 * Only public, private and protected instance fields count; static ones and internal-only access
 * levels are left out.
 */
using System.Reflection;

namespace EvdeVik.Utilities.Serialization {
    class FieldCaller {
        public static bool IsSerializable(FieldInfo fieldInfo) {
            return (fieldInfo.IsPublic || fieldInfo.IsPrivate || fieldInfo.IsFamily) &&
                   !fieldInfo.IsStatic;
        }
    }
}
