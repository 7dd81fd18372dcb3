using BRINOVIO.Common.HttpClient;

namespace BRINOVIO.Common.Logger
{
    public static class LogConstants
    {
        /// <summary>
        /// ТИП ЖУРНАЛА (CL: JournalType)
        /// </summary>
        public const string JOURNAL_TYPE = "JournalType";  // Перечисление LogJournalTypeEnum

        /// <summary>
        /// РЕЗУЛЬТАТ БЕЗОПАСНОСТИ (CL: Security.Result)
        /// </summary>
        public const string SECURITY_RESULT = "SecurityResult"; // Перечисление AuthResultTypeEnum

        /// <summary>
        /// ДЕЙСТВИЕ СОБЫТИЯ (CL: Event.Operation)
        /// </summary>
        public const string EVENT_OPERATION = "EventOperation"; // Перечисление UserActionLogOperationEnum

        /// <summary>
        /// ИМЯ ПОЛЬЗОВАТЕЛЯ (CL: User.Name)
        /// </summary>
        public const string USER_NAME = "UserName";

        /// <summary>
        /// ИМЯ СЕРВИСА (CL: ServiceName)
        /// </summary>
        public const string SERVICE_NAME = "ServiceName";

        /// <summary>
        /// КОНТЕКСТ ДЕЙСТВИЙ ПОЛЬЗОВАТЕЛЯ НА HTTP РЕСУРСЕ (DATA: UserAction)
        /// </summary>
        public const string USERACTION_HTTPCONTEXT_KEY = "_USERACTION_LOG_CONTEXT"; // UserActionRequestData
    }
}
