namespace BRINOVIO.Common.Exceptions
{
    /// <summary>
    /// Уровень проблем
    /// </summary>
    public enum ErrorLevel
    {
        Unknown,
        /// <summary>
        /// Предупреждение, тихие проблемы
        /// </summary>
        Warning,
        /// <summary>
        /// Критический уровень, прерывающий работу в контексте
        /// </summary>
        Error,
    }
}
