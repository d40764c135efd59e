using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SolvaVex.Core.Utilities
{
    /// <summary>
    /// Name and Value are not used by GetObjectProperties.
    /// </summary>
    public class ReflectObject
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public ReflectObject()
        {
        }

        /// <summary>
        /// Unlike ReflectionHelper, leaf values are kept even when null. A null nested object adds
        /// nothing because the recursive call returns an empty list. A null collection throws
        /// inside the try and is skipped. Parents holds the objects above obj in this walk, so an
        /// object met again below itself (a cycle) is not walked again; callers leave it null. A
        /// Type, member, assembly or module is not walked either.
        /// </summary>
        public List<PropertyInformation> GetObjectProperties(object obj, List<object> Parents = null)
        {
            List<PropertyInformation> list = new List<PropertyInformation>();
            try
            {
                Parents = new List<object>(Parents ?? new List<object>());
                if (obj != null && !Parents.Exists(p => ReferenceEquals(p, obj))
                    && !(obj is MemberInfo || obj is Assembly || obj is Module))
                {
                    Parents.Add(obj);
                    foreach (PropertyInfo property in obj.GetType().GetProperties())
                    {
                        //Informaiton with only primitives Types should be retrieved
                        if (property.PropertyType.IsPrimitive || property.PropertyType.IsValueType || property.PropertyType == typeof(string))
                        {
                            // PropertyInformation does not override Equals, so this compares
                            // references to a new instance and every value is kept.
                            try { PropertyInformation propInfo = new PropertyInformation() { Name = property.Name, Value = property.GetValue(obj) }; if (!list.Contains(propInfo)) { list.Add(propInfo); } continue; } catch { continue; }
                        }
                        else
                        {
                            //If property is a class, call GetObjectProperties
                            if (property.PropertyType.IsClass && !typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                            {
                                try { list.AddRange(GetObjectProperties(property.GetValue(obj), Parents)); continue; } catch { continue; }
                            }
                            else
                                //If property is IEnumerable, call GetObjectProperties on each object in the enumeration
                                try { foreach (object enumItem in property.GetValue(obj) as IEnumerable) { list.AddRange(GetObjectProperties(enumItem, Parents)); } } catch { }
                        }
                    } // End of the foreach loop
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        public class PropertyInformation
        {
            public string Name { get; set; }
            public object Value { get; set; }
        }
    }
}
