/*
 * Defines a fixed set of security outcomes, each pairing an Id and Name with a title for log
 * output and the LogLevel to write it at.
 */
using System;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using BRINOVIO.Common.Enums;

namespace BRINOVIO.Common.Logger
{
    public class SecurityResult : AbstractEnumeration<SecurityResult, int>
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string LogTitle { get; private set; }

        public LogLevel LogLevel { get; private set; }


        /// <summary>
        /// Private, so code can use only the static instances; the attribute lets Newtonsoft.Json
        /// call it during deserialization, and a null name or title throws.
        /// </summary>
        [JsonConstructor]
        private SecurityResult(int id, string name, string logTitle, LogLevel logLevel)
        {
            Id = id;
            Name = name ?? throw new ArgumentNullException(nameof(name));
            LogTitle = logTitle ?? throw new ArgumentNullException(nameof(logTitle));
            LogLevel = logLevel;
        }

        /// <summary>
        /// Name and Id supply the enumeration's name and value. None, Start and Finish all use Id 0
        /// and Information level, so only Name and LogTitle tell them apart; Denied logs at Warning
        /// and Failed at Error.
        /// </summary>
        protected override string EnumName => Name;
        protected override int EnumValue => Id;

        /// <summary>
        /// Нерелевантный - не важно была успешным или нет.
        /// </summary>
        public static readonly SecurityResult None = new SecurityResult(0, nameof(None), "None", LogLevel.Information);

        /// <summary>
        /// Начало
        /// </summary>
        public static readonly SecurityResult Start = new SecurityResult(0, nameof(Start), "Начато", LogLevel.Information);

        /// <summary>
        /// Окончание, конец
        /// </summary>
        public static readonly SecurityResult Finish = new SecurityResult(0, nameof(Finish), "Завершено", LogLevel.Information);

        /// <summary>
        /// Успех
        /// </summary>
        public static readonly SecurityResult Success = new SecurityResult(1, nameof(Success), "Успех", LogLevel.Information);

        /// <summary>
        /// Отказ
        /// </summary>
        public static readonly SecurityResult Denied = new SecurityResult(2, nameof(Denied), "Отказ", LogLevel.Warning);

        /// <summary>
        /// Ошибка
        /// </summary>
        public static readonly SecurityResult Failed = new SecurityResult(3, nameof(Failed), "Ошибка", LogLevel.Error);

    }
}
