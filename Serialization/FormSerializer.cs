/*
 * Builds an object of a given type from form-style name/value pairs by matching public instance
 * property names to keys. Deserialize takes a clone of a cached prototype and the cached property
 * list. Then, for each property of a supported primitive type, it parses the matching input and
 * assigns it through reflection. Both caches live in the ASP.NET cache with a one-day sliding
 * expiration, keyed by the type's full name plus a suffix.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Caching;
using System.Reflection;
using System.Globalization;
using Syvevia.Interfaces;

namespace Syvevia.Serialization
{
    class FormSerializer : IFormSerializer
    {
        internal FormSerializer()
        {
            
        }

        // helper methods
        private IParameter GetParameter(Type inputType, HttpContext context)
        {
            // The first call for a type creates an instance with its public parameterless
            // constructor and caches it under FullName + "type"; every call returns Clone of that
            // prototype. inputType must implement IParameter, otherwise the as casts give null and
            // the Clone call throws.
            string key = inputType.FullName + "type";

            var prototype = context.Cache[key] as IParameter;
            
            if (prototype != null)
            {
                return prototype.Clone() as IParameter;
            }

            object o = Activator.CreateInstance(inputType);

            context.Cache.Insert(key,
                    o,
                    null,
                    Cache.NoAbsoluteExpiration,
                    TimeSpan.FromDays(1),
                    CacheItemPriority.High,
                    null);
            
            return (o as IParameter).Clone() as IParameter;
        }

        private PropertyInfo[] GetPropertyInfo(Type inputType, HttpContext context)
        {
            // Caching under FullName + "props" means GetProperties runs once per type while the
            // entry stays in use.
            string key = inputType.FullName + "props";

            PropertyInfo[] info = context.Cache[key] as PropertyInfo[];

            if (info == null)
            {
                info = inputType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

                context.Cache.Insert(key,
                    info,
                    null,
                    Cache.NoAbsoluteExpiration,
                    TimeSpan.FromDays(1),
                    CacheItemPriority.High,
                    null);
            }

            return info;
        }

        private void SetPropertyValue(PropertyInfo info, object obj, object value)
        {
            // Only null is skipped. For strings, a missing key therefore leaves the clone's value
            // in place. Parsed numbers, bools and dates are boxed values, never null, so they are
            // always assigned.
            if (value != null)
            {
                info.SetValue(obj, value, null);
            }
        }

        public object Deserialize(Type inputType, NameValueCollection inputs, HttpContext context)
        {
            var obj = GetParameter(inputType, context);
            var info = GetPropertyInfo(inputType, context);
            char charValue;
            bool boolValue;
            uint uintValue;
            int intValue;
            byte byteValue;
            long longValue;
            ulong ulongValue;
            sbyte sbyteValue;
            short shortValue;
            ushort ushortValue;
            float floatValue;
            double doubleValue;
            DateTime dateTimeValue;
            Decimal decimalValue;

            // Properties whose type code is not handled below, such as Object (which covers
            // nullable types, arrays and classes), keep whatever the clone holds.
            foreach (PropertyInfo propertyInfo in info)
            {
                var propertyType = propertyInfo.PropertyType;
                var name = propertyInfo.Name;

                switch (Type.GetTypeCode(propertyType))
                {
                    case TypeCode.String:
                        SetPropertyValue(propertyInfo, obj, inputs[name]);
                        break;
                    case TypeCode.Char:
                        // char.TryParse succeeds only for a one-character value; otherwise the
                        // default char is assigned.
                        char.TryParse(inputs[name], out charValue);
                        SetPropertyValue(propertyInfo, obj, charValue);
                        break;
                    case TypeCode.Boolean:
                        // Accepts True or False in any letter case, not 1 or 0; anything else
                        // assigns false.
                        bool.TryParse(inputs[name], out boolValue);
                        SetPropertyValue(propertyInfo, obj, boolValue);
                        break;
                    case TypeCode.UInt32:
                        uint.TryParse(inputs[name], out uintValue);
                        SetPropertyValue(propertyInfo, obj, uintValue);
                        break;
                    case TypeCode.Int32:
                        // A failed or missing value still assigns the type's default, e.g. age=abc
                        // sets an int property to 0 and overwrites the prototype's value.
                        int.TryParse(inputs[name], out intValue);
                        SetPropertyValue(propertyInfo, obj, intValue);
                        break;
                    case TypeCode.Byte:
                        byte.TryParse(inputs[name], out byteValue);
                        SetPropertyValue(propertyInfo, obj, byteValue);
                        break;
                    case TypeCode.Int64:
                        long.TryParse(inputs[name], out longValue);
                        SetPropertyValue(propertyInfo, obj, longValue);
                        break;
                    case TypeCode.UInt64:
                        ulong.TryParse(inputs[name], out ulongValue);
                        SetPropertyValue(propertyInfo, obj, ulongValue);
                        break;
                    case TypeCode.SByte:
                        sbyte.TryParse(inputs[name], out sbyteValue);
                        SetPropertyValue(propertyInfo, obj, sbyteValue);
                        break;
                    case TypeCode.Int16:
                        short.TryParse(inputs[name], out shortValue);
                        SetPropertyValue(propertyInfo, obj, shortValue);
                        break;
                    case TypeCode.UInt16:
                        ushort.TryParse(inputs[name], out ushortValue);
                        SetPropertyValue(propertyInfo, obj, ushortValue);
                        break;
                    case TypeCode.Single:
                        float.TryParse(inputs[name], out floatValue);
                        SetPropertyValue(propertyInfo, obj, floatValue);
                        break;
                    case TypeCode.Double:
                        // The number parses here use the current culture, whereas the date below
                        // uses the invariant culture.
                        double.TryParse(inputs[name], out doubleValue);
                        SetPropertyValue(propertyInfo, obj, doubleValue);
                        break;
                    case TypeCode.DateTime:
                        // Only the exact pattern parses: a four-digit year, two-digit month and
                        // day, a space, then 24-hour hours, minutes and seconds. A value without
                        // seconds fails and assigns DateTime.MinValue.
                        DateTime.TryParseExact(inputs[name],
                            "yyyy-MM-dd HH:mm:ss",
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out dateTimeValue);
                        SetPropertyValue(propertyInfo, obj, dateTimeValue);
                        break;
                    case TypeCode.Decimal:
                        decimal.TryParse(inputs[name], out decimalValue);
                        SetPropertyValue(propertyInfo, obj, decimalValue);
                        break;
                }
            }

            return obj;
        }
    }
}
