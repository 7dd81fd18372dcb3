/*
 * Base of the enumeration classes: each instance is a public static field of TEnum, named by
 * EnumName and valued by EnumValue, which the subclass supplies.
 */
using System.Collections.Generic;

namespace BRINOVIO.Common.Enums
{
    public abstract class AbstractEnumeration<TEnum, TValue>
        where TEnum : AbstractEnumeration<TEnum, TValue>
    {
        protected abstract string EnumName { get; }
        protected abstract TValue EnumValue { get; }

        /// <summary>
        /// Все значения перечисления: публичные статические поля типа TEnum.
        /// </summary>
        public static List<TEnum> GetAll() => typeof(TEnum).GetFieldsOfType<TEnum>();

        public override string ToString() => EnumName;
    }
}
