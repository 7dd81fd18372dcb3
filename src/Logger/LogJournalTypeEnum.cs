namespace BRINOVIO.Common.Logger
{
    public enum LogJournalTypeEnum
    {
        // Журнал системных ошибок
        Application,
        // Журнал бизнес-ошибок
        Business,
        // Журнал действий пользователя в UI
        UserActions,
        // Журнал попыток авторизации пользователя в системе (на домене)
        Authentication,
        // Журнал действий пользователя по управлению системой (ролями, пользователями, задачами)
        Administration,
        // Журнал действий пользователя по управлению конфигурацией системы (сервисами)
        Configuration
    }
}
