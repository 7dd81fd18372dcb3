namespace BRINOVIO.Common.ErrorsHandler.Problems
{
    /// <summary>
    /// Категория подробного описания ошибки
    /// </summary>
    public enum ProblemCategory
    {
        /// <summary>
        /// Ошибка приложения
        /// </summary>
        Application,
        /// <summary>
        /// Бизнес ошибка
        /// </summary>
        Business,
        /// <summary>
        /// Ошибка аутентификации
        /// </summary>
        Authentication,
    }
}
