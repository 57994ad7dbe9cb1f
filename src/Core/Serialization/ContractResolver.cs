/*
 * Customizes Json.NET contracts in three steps: GetSerializableMembers picks which members a type
 * exposes, CreateProperty then adjusts each picked member's readability, writability, name and
 * ignore flag, and CreateObjectContract supplies a creator when the type has no constructor
 * Json.NET can call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Core.Serialization
{
    /// <summary>
    /// A class marked SerializeObject keeps only its SerializeProperty members, private ones
    /// included; other classes keep Json.NET's members plus any marked ones. SerializeIgnore always
    /// drops a member. Engine value types keep their public fields. A class without a usable
    /// constructor is created without running one.
    /// </summary>
    internal class ContractResolver : PlayFab.Json.FacadeContractResolver
    {
        /// <summary>
        /// DeclaredOnly, combined with the base-type walk below, finds the private members of every
        /// ancestor, each declared member once.
        /// </summary>
        private const BindingFlags DeclaredMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            // Engine structs skip attribute scanning; only their public instance fields are used,
            // and their properties are left out.
            if (objectType.IsValueType && objectType.Namespace == "UnityEngine")
            {
                return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
            }
            var marked = new List<MemberInfo>();
            for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
            {
                marked.AddRange(type.GetFields(DeclaredMembers).Where(IsMarked));
                marked.AddRange(type.GetProperties(DeclaredMembers).Where(IsMarked));
            }
            if (objectType.IsDefined(typeof(SerializeObjectAttribute), true))
            {
                return marked;
            }
            var members = base.GetSerializableMembers(objectType);
            // A marked member whose name is already in the base list is skipped, so the same name
            // never appears twice.
            members.AddRange(marked.Where(m => members.All(member => member.Name != m.Name)));
            return members;
        }

        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            var attribute = member.GetCustomAttribute<SerializePropertyAttribute>(true);
            if (attribute != null)
            {
                var field = member as FieldInfo;
                property.Readable = true;
                // Fields are always writable; a property is writable only if it has a setter, and
                // a private setter counts.
                property.Writable = field != null || ((PropertyInfo)member).GetSetMethod(true) != null;
                if (field != null && field.IsInitOnly)
                {
                    // Readonly fields are read and written through Json.NET's reflection value
                    // provider.
                    property.ValueProvider = new ReflectionValueProvider(field);
                }
                if (attribute.Name != null)
                {
                    property.PropertyName = attribute.Name;
                }
            }
            // This check runs after the marking step, so SerializeIgnore wins even on a member
            // marked SerializeProperty.
            if (member.IsDefined(typeof(SerializeIgnoreAttribute), true))
            {
                property.Ignored = true;
            }
            return property;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            // A creator is added only when Json.NET found no parameterless constructor, no
            // override creator and no parameterized constructor, and the type is a concrete class.
            if (contract.DefaultCreator == null && contract.OverrideCreator == null && contract.CreatorParameters.Count == 0
                && !objectType.IsAbstract && !objectType.IsInterface && !objectType.IsValueType)
            {
                // Neither a constructor nor field initializers run, so members absent from the
                // JSON keep their zero or null defaults.
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
            }
            return contract;
        }

        private static bool IsMarked(MemberInfo member)
        {
            return member.IsDefined(typeof(SerializePropertyAttribute), true);
        }
    }
}
