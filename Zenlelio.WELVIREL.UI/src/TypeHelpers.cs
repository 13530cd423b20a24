/*
 * Reflection helpers that relate types through inheritance. GetDirectBaseTypes and
 * GetDirectChildTypes each take one step up or down the hierarchy. GetAncestorsChain and
 * GetDescendantsChain repeat that step breadth-first and collect one set per level, where level 0
 * is the type itself. IsAssignableFromGenericType searches the ancestor chain to match generic
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.UI
{
    public static class TypeHelpers
    {
        /// <summary>
        /// True when the two types are related either way, or when targetType or one of its base
        /// classes is generic with a type argument related to value. For example, Foo against
        /// List&lt;Foo&gt; is true through the argument Foo.
        /// </summary>
        internal static bool IsCompatibleWith(this Type value, Type targetType)
        {
            if (IsOfSameInheritanceHierarchy(targetType, value))
                return true;
            for (Type type = targetType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GenericTypeArguments.Any(i => IsOfSameInheritanceHierarchy(i, value)))
                    return true;
            }
            return false;
        }

        internal static bool IsOfSameInheritanceHierarchy(this Type value, Type targetType)
        {
            if (targetType == null)
                return false;
            // Accepts either direction: value equals targetType, derives from it, or is assignable
            // from it.
            return targetType == value || value.IsSubclassOf(targetType) || value.IsAssignableFrom(targetType);
        }

        /// <summary>
        /// 获取类型的直接父类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static IEnumerable<Type> GetDirectBaseTypes(this Type type)
        {
            // Gathers every interface plus the base class (object excluded), then drops any entry
            // that is already an interface of another entry. For class C : B, IList<int> this
            // drops ICollection<int> and IEnumerable<int>, leaving only the immediate parents.
            var baseTypes = type.GetInterfaces().ToList();
            if (type.BaseType != null && type.BaseType != typeof(object))
            {
                baseTypes.Add(type.BaseType);
            }
            return baseTypes.Except(baseTypes.SelectMany(t => t.GetInterfaces()));
        }

        /// <summary>
        /// 获取<paramref name="type"/>的直接子类
        /// </summary>
        /// <param name="type"></param>
        /// <param name="childTypes"></param>
        /// <returns></returns>
        private static IEnumerable<Type> GetDirectChildTypes(this Type type, IEnumerable<Type> childTypes)
        {
            // A candidate counts only if type is one of its direct parents, so grandchildren are
            // not picked up at this step.
            return childTypes.Where(t => t.GetDirectBaseTypes().Contains(type));
        }

        /// <summary>
        /// 获取<paramref name="type"/>的父类链
        /// </summary>
        /// <param name="type"></param>
        /// <param name="startLevel">开始级</param>
        /// <param name="endLevel">结束级</param>
        /// <returns></returns>
        public static IList<Type> GetAncestorsChain(this Type type, UInt16 startLevel = 0, UInt16 endLevel = UInt16.MaxValue)
        {
            if (type is null)
                throw new ArgumentNullException(nameof(type));
            if (startLevel > endLevel)
                throw new ArgumentException("startLevel should be not greater than endLevel.");

            var list = new List<Type>();
            var types = new HashSet<Type>() { type };
            // Each pass records the current set once the level reaches startLevel, then replaces
            // it with its members' direct parents. For C : B with no interfaces, startLevel 1 and
            // endLevel 1 give just [B].
            for (int i = 0; i <= endLevel; i++)
            {
                if (i >= startLevel)
                    list.AddRange(types);
                types = new HashSet<Type>(types.SelectMany(GetDirectBaseTypes));
            }
            return list;
        }

        /// <summary>
        /// Determines whether <paramref name="type"/> is assignable from basetype
        /// </summary>
        /// <param name="baseType">Basetype</param>
        /// <param name="type">Type</param>
        /// <returns>
        /// <c>true</c> if [is assignable from generic type] [the specified type]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAssignableFromGenericType(this Type baseType, Type type)
        {
            // Both types must be generic, so a null type returns false; this covers the null that
            // IsInstanceOfGenericType passes for a null object.
            if (baseType?.IsGenericType != true || type?.IsGenericType != true)
                return false;

            // When either side is an open definition, only the definitions are compared by GUID,
            // and type arguments are ignored.
            if (baseType.IsGenericTypeDefinition || type.IsGenericTypeDefinition)
            {
                var baseTypeGenericTypeDefinition = baseType.IsGenericTypeDefinition ? baseType : baseType.GetGenericTypeDefinition();
                var childTypeGenericTypeDefinition = type.IsGenericTypeDefinition ? type : type.GetGenericTypeDefinition();
                return childTypeGenericTypeDefinition.GetAncestorsChain().Any(t => t.GUID == baseTypeGenericTypeDefinition.GUID);
            }

            // Closed case: the first ancestor with baseType's GUID must also have the same generic
            // arguments in the same order. For example, IEnumerable<int> against List<int>
            // compares [int] with [int].
            var temp = type.GetAncestorsChain().FirstOrDefault(t => t.GUID == baseType.GUID);

            return temp != null && Enumerable.SequenceEqual(baseType.GetGenericArguments(), temp.GetGenericArguments());
        }

        /// <summary>
        /// Determines whether the object is an instance of the generic type.
        /// </summary>
        /// <param name="baseType">Type of the base.</param>
        /// <param name="o">The o.</param>
        /// <returns></returns>
        public static bool IsInstanceOfGenericType(this Type baseType, object o)
        {
            return IsAssignableFromGenericType(baseType, o?.GetType());
        }

        /// <summary>
        /// 获取<paramref name="type"/>的子类链
        /// </summary>
        /// <param name="type"></param>
        /// <param name="startLevel">开始级</param>
        /// <param name="endLevel">结束级</param>
        /// <param name="types">类型枚举；不传为所有类型</param>
        /// <returns></returns>
        public static IList<Type> GetDescendantsChain(this Type type, UInt16 startLevel = 0, UInt16 endLevel = UInt16.MaxValue, IEnumerable<Type> types = null)
        {
            if (type is null)
                throw new ArgumentNullException(nameof(type));
            if (startLevel > endLevel)
                throw new ArgumentException("startLevel should be not greater than endLevel.");

            // Without a types list, candidates are every type in every loaded assembly, filtered
            // to those assignable to type, which includes type itself.
            var tempTypes = types ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes());
            IEnumerable<Type> childTypes = new HashSet<Type>(tempTypes.Where(type.IsAssignableFrom));

            var list = new List<Type>();
            var typeHashSet = new HashSet<Type>() { type };
            for (int i = 0; i <= endLevel; i++)
            {
                if (i >= startLevel)
                    list.AddRange(typeHashSet);
                // Removing the current level from the pool keeps type, and each level already
                // placed, from being found again as a child.
                childTypes = childTypes.Except(typeHashSet);
                typeHashSet = new HashSet<Type>(typeHashSet.SelectMany(t => t.GetDirectChildTypes(childTypes)));
            }
            return list;
        }

        ///<summary>
        ///Get type of default value
        ///</summary>
        /// <param name="type">type</param>
        /// <returns>default value</returns>
        public static object GetDefaultValue(this Type type)
        {
            // Null and reference types give null. Value types get Activator's zeroed instance, so
            // int gives 0, while int? gives null because an empty nullable boxes to null.
            if (type?.IsValueType != true)
                return null;
            return Activator.CreateInstance(type);
        }
    }
}
