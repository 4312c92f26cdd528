// Working replacement for the product's STUICore library, which is not available (STUICore.ActivityLog): written from what the program calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace STUICore.ActivityLog
{
    /// <summary>
    /// Writes the plain values (text, numbers, dates, enums) of a record's properties as XML elements and
    /// reads them back. A property hidden by a derived class is written once, with the derived value, and
    /// read back into both.
    /// </summary>
    internal static class RecordXml
    {
        private const BindingFlags Declared = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        public static XElement Write(string name, object record)
        {
            var element = new XElement(name);
            var written = new HashSet<string>();
            for (var type = record.GetType(); type != null; type = type.BaseType)
            {
                foreach (var property in type.GetProperties(Declared))
                {
                    if (property.GetIndexParameters().Length > 0 || !written.Add(property.Name))
                    {
                        continue;
                    }

                    var value = property.GetValue(record, null);
                    if (value != null && IsPlain(value.GetType()))
                    {
                        element.Add(new XElement(property.Name, ToText(value)));
                    }
                }
            }

            return element;
        }

        public static void Read(XElement element, object record)
        {
            for (var type = record.GetType(); type != null; type = type.BaseType)
            {
                foreach (var property in type.GetProperties(Declared))
                {
                    var child = element.Element(property.Name);
                    if (child != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                    {
                        var value = FromText(child.Value, property.PropertyType);
                        if (value != null)
                        {
                            property.SetValue(record, value, null);
                        }
                    }
                }
            }
        }

        private static bool IsPlain(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
        }

        private static string ToText(object value)
        {
            return value is DateTime
                ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object))
            {
                return text;
            }

            if (type.IsEnum)
            {
                return Enum.IsDefined(type, text) ? Enum.Parse(type, text) : null;
            }

            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            return IsPlain(type) ? Convert.ChangeType(text, type, CultureInfo.InvariantCulture) : null;
        }
    }
}
