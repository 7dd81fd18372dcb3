namespace BRINOVIO.Common.ErrorsHandler.Problems
{
    /// <summary>
    /// Типы подробного описания ошибки
    /// </summary>
    public static class ProblemTypes
    {
        /// <summary>
        /// Ошибка обработки системного исключения
        /// </summary>
        public const string ExceptionProblem = "/Problems/System";
        /// <summary>
        /// Ошибка авторизации
        /// </summary>
        public const string AuthorizationProblem = "/Problems/Authorization";
        /// <summary>
        /// Ошибка валидации полей пользовательского ввода
        /// </summary>
        public const string ValidationProblem = "/Problems/Validation";
        /// <summary>
        /// Архитектурная ошибка, не позволяющая продолжение нормального выполнения в текущем контексте
        /// </summary>
        public const string ErrorProblem = "/Problems/Error";
        /// <summary>
        /// Ошибка, которая не является критичной и может не повлиять на возможное выполнение в контексте
        /// За пример можно взять ошибку, возникшую в процессе DI зависимостей, или прерванный запрос 
        /// </summary>
        public const string WarningProblem = "/Warning/Error";
        /// <summary>
        /// Ошибка не найденного полезного значения по параметрам запроса
        /// </summary>
        public const string NotFoundProblem = "/Problems/NotFound";
        /// <summary>
        /// Ошибка сети, при отправлении запроса
        /// </summary>
        public const string NetworkProblem = "/Problems/Network";
    }
}
