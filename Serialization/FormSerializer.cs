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
            string key = inputType.FullName + "type";

            var mediumSize = context.Cache[key] as IParameter;
            
            if (mediumSize != null)
            {
                return mediumSize.Clone() as IParameter;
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
            if (value != null)
            {
                info.SetValue(obj, value, null);
            }
        }

        public object Deserialize(Type inputType, NameValueCollection inputs, HttpContext context)
        {
            var obj = GetParameter(inputType, context);
            var info = GetPropertyInfo(inputType, context);
            char mediumChar;
            bool bigBool;
            uint bigUInt;
            int mediumInt;
            byte mediumByte;
            long bigLong;
            ulong bigULong;
            sbyte mediumSByte;
            short mediumShort;
            ushort bigUShort;
            float bigFloat;
            double bigDouble;
            DateTime bigDateTime;
            Decimal bigDecimal;

            foreach (PropertyInfo propertyInfo in info)
            {
                var property = propertyInfo.PropertyType;
                var name = propertyInfo.Name;

                switch (Type.GetTypeCode(property))
                {
                    case TypeCode.String:
                        SetPropertyValue(propertyInfo, obj, inputs[name]);
                        break;
                    case TypeCode.Char:
                        char.TryParse(inputs[name], out mediumChar);
                        SetPropertyValue(propertyInfo, obj, mediumChar);
                        break;
                    case TypeCode.Boolean:
                        bool.TryParse(inputs[name], out bigBool);
                        SetPropertyValue(propertyInfo, obj, bigBool);
                        break;
                    case TypeCode.UInt32:
                        uint.TryParse(inputs[name], out bigUInt);
                        SetPropertyValue(propertyInfo, obj, bigUInt);
                        break;
                    case TypeCode.Int32:
                        int.TryParse(inputs[name], out mediumInt);
                        SetPropertyValue(propertyInfo, obj, mediumInt);
                        break;
                    case TypeCode.Byte:
                        byte.TryParse(inputs[name], out mediumByte);
                        SetPropertyValue(propertyInfo, obj, mediumByte);
                        break;
                    case TypeCode.Int64:
                        long.TryParse(inputs[name], out bigLong);
                        SetPropertyValue(propertyInfo, obj, bigLong);
                        break;
                    case TypeCode.UInt64:
                        ulong.TryParse(inputs[name], out bigULong);
                        SetPropertyValue(propertyInfo, obj, bigULong);
                        break;
                    case TypeCode.SByte:
                        sbyte.TryParse(inputs[name], out mediumSByte);
                        SetPropertyValue(propertyInfo, obj, mediumSByte);
                        break;
                    case TypeCode.Int16:
                        short.TryParse(inputs[name], out mediumShort);
                        SetPropertyValue(propertyInfo, obj, mediumShort);
                        break;
                    case TypeCode.UInt16:
                        ushort.TryParse(inputs[name], out bigUShort);
                        SetPropertyValue(propertyInfo, obj, bigUShort);
                        break;
                    case TypeCode.Single:
                        float.TryParse(inputs[name], out bigFloat);
                        SetPropertyValue(propertyInfo, obj, bigFloat);
                        break;
                    case TypeCode.Double:
                        double.TryParse(inputs[name], out bigDouble);
                        SetPropertyValue(propertyInfo, obj, bigDouble);
                        break;
                    case TypeCode.DateTime:
                        DateTime.TryParseExact(inputs[name],
                            "yyyy-MM-dd HH:mm:ss",
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out bigDateTime);
                        SetPropertyValue(propertyInfo, obj, bigDateTime);
                        break;
                    case TypeCode.Decimal:
                        decimal.TryParse(inputs[name], out bigDecimal);
                        SetPropertyValue(propertyInfo, obj, bigDecimal);
                        break;
                }
            }

            return obj;
        }
    }
}
