using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace BRINOVIO.Common.Enums
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// Возвращает все поля-константы заданного типа, определенные в типе
        /// </summary>
        /// <typeparam name="TFieldType">тип констант</typeparam>
        /// <returns>список всех констант</returns>
        public static List<TFieldType> GetFieldsOfType<TFieldType>(this System.Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
               .Where(p => type.IsAssignableFrom(p.FieldType))
               .Select(pi => (TFieldType)pi.GetValue(null))
               .ToList();
        }
    }
}
