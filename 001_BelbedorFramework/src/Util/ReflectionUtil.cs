/*
 * Copies the readable properties of a base-typed object into a new instance of a derived type. The
 * overloads only supply default binding flags (instance, public and non-public) or a null ignore
 * list, and all of them end in the four-argument method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belbedor.Framework.Util
{
    public static class ReflectionUtil
    {
        public static TDerived ToDerived<TBase, TDerived>(TBase tBase)
            where TDerived : TBase, new()
        {
            var defaultBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return ToDerived<TBase, TDerived>(tBase, defaultBindingFlags);
        }
        public static TDerived ToDerived<TBase, TDerived>(TBase tBase, ICollection<string> propertiesToIgnore)
            where TDerived : TBase, new()
        {
            var defaultBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return ToDerived<TBase, TDerived>(tBase, defaultBindingFlags, propertiesToIgnore);        
        }
        
        public static TDerived ToDerived<TBase, TDerived>(TBase tBase, BindingFlags bindingFlags) where TDerived : TBase, new()
        {
            return ToDerived<TBase, TDerived>(tBase, bindingFlags, null);
        }

        public static TDerived ToDerived<TBase, TDerived>(TBase tBase, BindingFlags bindingFlags,ICollection<string> propertiesToIgnore) where TDerived : TBase, new()
        {
            if (tBase == null) throw new ArgumentNullException("tBase");
            // The NonPublic flag also decides whether non-public getters and setters count as
            // present.
            var allowNonPublic = (bindingFlags & BindingFlags.NonPublic) == BindingFlags.NonPublic;
            var tDerived = new TDerived();
            // A null ignore list copies every property; names are matched by the collection's own
            // Contains. Properties without a usable getter are dropped.
            var basePublicProperties =
                typeof(TBase)
                .GetProperties(bindingFlags)
                .Where(propBase => propertiesToIgnore == null || (propertiesToIgnore != null && !propertiesToIgnore.Contains(propBase.Name)))
                .Where(propBase => propBase.GetGetMethod(allowNonPublic) != null);

            foreach (var basePublicProperty in basePublicProperties)
            {
                // The derived property is found by name, with the base property's type and an
                // empty index signature; if none is found, the value is not copied.
                var derivedClassProperty = typeof(TDerived).GetProperty(
                    basePublicProperty.Name, bindingFlags, Type.DefaultBinder, basePublicProperty.PropertyType, new Type[0], null);
                if (derivedClassProperty != null &&
                    derivedClassProperty.GetSetMethod(allowNonPublic) != null &&
                    basePublicProperty.GetIndexParameters().Length == 0 &&
                    derivedClassProperty.GetIndexParameters().Length == 0)
                {
                    // Values are assigned as they are, so reference-typed properties end up shared
                    // between the source object and the result.
                    derivedClassProperty.SetValue(tDerived, basePublicProperty.GetValue(tBase, null), null);
                }
            }
            return tDerived;
        }
    }
}
