using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolvaVex.Core.Constructs;

namespace SolvaVex.Core.Utilities
{
    /// <summary>
    /// Reflection Helper Class
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Gets the object properties.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="IncludeOnlyWriteableProperties">if set to <c>true</c> [include only writeable properties].</param>
        /// <param name="Parents">The objects above obj in this walk; callers leave it null.</param>
        /// <returns>List&lt;PropertyInfo&gt;.</returns>
        public static List<PropertyInfo> GetObjectProperties(object obj, bool IncludeOnlyWriteableProperties = false, List<object> Parents = null)
        {
            // Never throws and never returns null: any failure yields the properties collected up
            // to that point.
            List<PropertyInfo> _properties = new List<PropertyInfo>();
            try
            {
                // An object met again below itself (a cycle, such as a child's parent) is not
                // walked again, nor is a Type, member, assembly or module, whose properties lead
                // on through the whole reflection graph.
                Parents = new List<object>(Parents ?? new List<object>());
                if (obj != null && !Parents.Exists(p => ReferenceEquals(p, obj))
                    && !(obj is MemberInfo || obj is Assembly || obj is Module))
                {
                    Parents.Add(obj);
                    foreach (PropertyInfo item in obj.GetType().GetProperties())
                    {
                        #region Retrieve properties
                        // Leaves are value types (including enums and structs such as DateTime),
                        // string and Guid[]. Guid[] is a leaf even though it is IEnumerable.
                        if (item != null && item.PropertyType != null)
                        {
                            //Informaiton with only primitives Types should be retrieved
                            if (item.PropertyType.IsPrimitive || item.PropertyType.IsValueType || item.PropertyType == typeof(string) || item.PropertyType == typeof(Guid[]))
                            {
                                // The writeable filter applies only to leaf properties. Nested
                                // objects and collections are walked whatever their setter.
                                if (!IncludeOnlyWriteableProperties)
                                {
                                    // This check removes duplicates only within this call's list.
                                    // Lists merged from nested calls are not checked, so one
                                    // PropertyInfo can appear once per nested instance. The
                                    // returned PropertyInfo objects belong to the nested types, so
                                    // reading them needs the nested instance, not the top object.
                                    try { if (!_properties.Contains(item)) { _properties.Add(item); } } catch { }
                                }
                                else
                                {
                                    if (IncludeOnlyWriteableProperties && item.CanWrite)
                                    { try { if (!_properties.Contains(item)) { _properties.Add(item); } } catch { } }
                                }
                            }
                            else
                            {
                                //If item property is a class, call GetObjectProperties
                                if (item.PropertyType.IsClass && !typeof(IEnumerable).IsAssignableFrom(item.PropertyType))
                                {
                                    // A null nested value or a getter that throws adds nothing,
                                    // and the walk continues with the next property.
                                    try { object propertyValue = item.GetValue(obj); if (propertyValue != null) { _properties.AddRange(GetObjectProperties(propertyValue, IncludeOnlyWriteableProperties, Parents)); } continue; } catch { continue; }
                                }
                                else
                                {
                                    //If item property is IEnumerable, call GetObjectProperties on each object in the enumeration
                                    try
                                    {
                                        // This branch also takes interface-typed properties that
                                        // are not enumerable. For those, "as IEnumerable" gives
                                        // null, the foreach throws, and the catch skips the
                                        // property.
                                        object propertyValue =  item.GetValue(obj);
                                        if (propertyValue != null)
                                        {
                                            foreach (object enumItem in propertyValue as IEnumerable)
                                            {
                                                if (enumItem != null)
                                                    _properties.AddRange(GetObjectProperties(enumItem, IncludeOnlyWriteableProperties, Parents));
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        #endregion
                    } // End of the foreach loop
                }
            }
            catch (Exception)
            {
            }
            return _properties;
        }

        /// <summary>
        /// Joins non-null values as "Name = value" separated by " ; ". For example, Name "Cam1" and
        /// a Guid[] of two gives "Name = Cam1 ; Ids = {g1, g2}". An empty Guid[] gives "Ids = {}".
        /// </summary>
        public static string GetPropertiesString(object PropertyObject)
        {
            try
            {
                List<NameValuePair> Name_Values = GetObjectPropertyNameValues(PropertyObject);
                var returnValue = "";
                foreach(NameValuePair prop in Name_Values)
                {
                    if (prop.Value != null && prop.Value.GetType() == typeof(Guid[]))
                    {
                        returnValue += prop.Name + " = {";
                        foreach (Guid item in prop.Value as Guid[])
                        {
                            returnValue += item.ToString() + ", ";
                        }
                        // Only strip the trailing ", " when an element was written. Otherwise the
                        // "{" would be cut.
                        if ((prop.Value as Guid[]).Length > 0)
                            returnValue = returnValue.Remove(returnValue.Length - 2);
                        returnValue += "} ; ";
                    }
                    else if (prop.Value != null)
                        returnValue += prop.Name + " = " + prop.Value.ToString() + " ; ";
                }
                // Every segment ends in " ; ", so dropping the last three characters removes the
                // final separator.
                if(!string.IsNullOrEmpty(returnValue.Trim()))
                    returnValue = returnValue.Remove(returnValue.Length - 3);
                return returnValue;
            }
            catch(Exception Unhandled)
            {}
            // An exception gives the same empty string as an object with no values.
            return "";
        }

        /// <summary>
        /// Gets the object property name values.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="Parents">The objects above obj in this walk; callers leave it null.</param>
        /// <returns>List&lt;NameValuePair&gt;.</returns>
        public static List<NameValuePair> GetObjectPropertyNameValues(object obj, List<object> Parents = null)
        {
            List<NameValuePair> _namevalues = new List<NameValuePair>();
            try
            {
                // Image, byte[] and Thread instances are not walked. The comparison is on the
                // exact runtime type, so a subclass such as Bitmap still is walked. An object met
                // again below itself (a cycle, such as a child's parent) is not walked again, nor
                // is a Type, member, assembly or module, whose properties lead on through the
                // whole reflection graph.
                Parents = new List<object>(Parents ?? new List<object>());
                if(obj != null && obj.GetType() != typeof(System.Drawing.Image) && obj.GetType() != typeof(byte[]) && obj.GetType() != typeof(System.Threading.Thread)
                    && !Parents.Exists(p => ReferenceEquals(p, obj))
                    && !(obj is MemberInfo || obj is Assembly || obj is Module))
                {
                    Parents.Add(obj);
                    foreach (PropertyInfo item in obj.GetType().GetProperties())
                    {
                        #region Retrieve properties
                        if (item != null && item.PropertyType != null
                            && item.PropertyType != typeof(System.Drawing.Image) && item.PropertyType != typeof(byte[]))
                        {
                            //Informaiton with only primitives Types should be retrieved
                            if (item.PropertyType.IsPrimitive || item.PropertyType.IsValueType || item.PropertyType == typeof(string) || item.PropertyType == typeof(Guid[]))
                            {
                                try
                                {
                                    // The getter runs twice, and the stored value comes from the
                                    // second call. A null from either call leaves the property
                                    // out.
                                    object propertyValue = item.GetValue(obj);
                                    if(item.Name != null && propertyValue != null)
                                    {
                                        NameValuePair x = new NameValuePair() { Name = item.Name, Value = item.GetValue(obj) };
                                        if (!_namevalues.Contains(x))
                                            _namevalues.Add(x);
                                    }
                                        
                                }
                                catch
                                { }
                            }
                            else
                            {
                                //If item property is a class, call GetObjectPropertyNameValues
                                if (item.PropertyType.IsClass && !typeof(IEnumerable).IsAssignableFrom(item.PropertyType))
                                {
                                    // Nested results are appended without the duplicate check, so
                                    // the same name can appear several times.
                                    try { object propertyValue = item.GetValue(obj); if (propertyValue != null) { _namevalues.AddRange(GetObjectPropertyNameValues(propertyValue, Parents)); } continue; }
                                    catch { continue; }
                                }
                                else
                                {
                                    //If item property is IEnumerable, call GetObjectPropertyNameValues on each object in the enumeration
                                    try {
                                        object propertyValue = item.GetValue(obj);
                                        if (propertyValue != null)
                                        {
                                            foreach (object enumItem in propertyValue as IEnumerable)
                                            {
                                                if (enumItem != null)
                                                    _namevalues.AddRange(GetObjectPropertyNameValues(enumItem, Parents));
                                            }
                                        }
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                        #endregion
                    } // End of the foreach loop
                }
            }
            catch (Exception)
            {
            }
            return _namevalues;
        }
    }
}
