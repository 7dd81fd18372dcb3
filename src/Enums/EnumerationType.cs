/*
 * Gives enumeration classes a fixed name and value, set once by the subclass constructor. The base
 * AbstractEnumeration reads them through the overridden EnumName and EnumValue, so both come from
 * the same two properties. TValue must be both equatable and comparable, which allows int or
 * string values.
 */
using System;

namespace BRINOVIO.Common.Enums
{
    /// <summary>
    /// Более строгая реализация класса абстракного перечисления.
    /// Задается конкретное значение для name и value
    /// </summary>
    public abstract class EnumerationType<TEnum, TValue> : AbstractEnumeration<TEnum, TValue>
        where TEnum : AbstractEnumeration<TEnum, TValue>
        where TValue : IEquatable<TValue>, IComparable<TValue>
    {
        protected EnumerationType(string name, TValue value)
        {
            // A null name throws ArgumentNullException before Value is assigned; the value itself
            // is not checked.
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Value = value;
        }
        
        /// <summary>
        /// Номер значения в указаном типе. Для TAP может быть как int так и строовое значение 
        /// </summary>
        public TValue Value { get; private set; }

        /// <summary>
        /// Имя значения в указаном типе TAP.
        /// </summary>
        public string Name { get; private set; }

        protected override string EnumName => Name;
        protected override TValue EnumValue => Value;
    }
}
