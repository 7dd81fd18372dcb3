/*
 * Provides ILogger extensions that choose a journal (Authentication, Business, UserActions or a
 * caller-supplied set) and return a wrapper holding one BrinovioLogParams instance. Each wrapper
 * logs through a new LoggerWrapper, which pushes those parameters onto the log context. The log
 * level is taken from SecurityResult.LogLevel, so the security result decides both the level and
 * the SecurityResult field of an entry. The Auth helpers change the shared params before logging.
 * A wrapper is meant to be created per call, as in logger.Auth().LogUserNotFound(login).
 */
namespace BRINOVIO.Common.Logger
{
    using Microsoft.Extensions.Logging;
    using Serilog.Events;
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Расширения для <see cref="ILogger"/> с харкодом логирования функционала системы.
    /// </summary>
    public static class BrinovioLogger
    {
        /// <summary>
        /// Расширения для <see cref="ILogger"/> с харкодом логирования аутентификации пользователя.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="securityResult">Логируемый тип записи</param>
        /// <param name="userActionName"></param>
        /// <returns></returns>
        public static AuthLoggerWrapper Auth(
            this ILogger logger,
            SecurityResult securityResult = null,
            [CallerMemberName] string userActionName = null
            )
        {
            // The operation defaults to the calling member's name through CallerMemberName. A null
            // security result becomes None, and a missing name becomes "Unknown".
            var brinovioLogParams = new BrinovioLogParams
            {
                JournalType = LogJournalTypeEnum.Authentication,
                SecurityResult = securityResult ?? SecurityResult.None,
                EventOperation = userActionName ?? "Unknown"
            };
            return new AuthLoggerWrapper(logger, brinovioLogParams);
        }

        /// <summary>
        /// Расширения для <see cref="ILogger"/> с харкодом логирования аутентификации пользователя.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="userActionName"></param>
        /// <returns></returns>
        public static AuthLoggerWrapper Auth(
            this ILogger logger,
            string userActionName
            )
        {
            // The explicit string is passed on, so the caller's member name is not filled in here.
            return logger.Auth(null, userActionName);
        }

        /// <summary>
        /// Расширения для <see cref="ILogger"/> с харкодом логирования бизнес-функционала.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="eventOperation"></param>
        /// <returns></returns>
        public static LoggerWrapper Business(
            this ILogger logger,
            [CallerMemberName] string eventOperation = null)
        {
            // Business entries always carry SecurityResult.None, so they log at None's level.
            var brinovioLogParams = new BrinovioLogParams
            {
                JournalType = LogJournalTypeEnum.Business,
                SecurityResult = SecurityResult.None,
                EventOperation = eventOperation ?? "Unknown"
            };
            return new LoggerWrapper(logger, brinovioLogParams);
        }

        /// <summary>
        /// Расширения для <see cref="LoggerWrapper"/> с параметрами логирования <see cref="BrinovioLogParams"/>.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="brinovioLogParams"></param>
        /// <param name="eventOperation"></param>
        /// <returns></returns>
        public static ILogger BaseLog(
            this ILogger logger,
            BrinovioLogParams brinovioLogParams = null,
            [CallerMemberName] string eventOperation = null)
        {
            // A null argument gives default params. A supplied object is changed in place when its
            // EventOperation is blank.
            brinovioLogParams = brinovioLogParams ?? new BrinovioLogParams();

            // A non-blank EventOperation that is already set wins over the caller name.
            if (string.IsNullOrWhiteSpace(brinovioLogParams.EventOperation))
            {
                brinovioLogParams.EventOperation = eventOperation ?? "Unknown";
            }

            return new LoggerWrapper(logger, brinovioLogParams);
        }

        /// <summary>
        /// Расширения для <see cref="ILogger"/> с харкодом логирования пользовательских действий.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="userActionName"></param>
        /// <param name="securityResult"></param>
        /// <returns></returns>
        public static UserActionsLoggerWrapper UserActions(
            this ILogger logger,
            string userActionName = null,
            SecurityResult securityResult = null
            )
        {
            // There is no CallerMemberName here, so the operation is "Unknown" unless a name is
            // passed. The middleware passes "METHOD:path".
            var brinovioLogParams = new BrinovioLogParams
            {
                JournalType = LogJournalTypeEnum.UserActions,
                SecurityResult = securityResult ?? SecurityResult.None,
                EventOperation = userActionName ?? "Unknown"
            };
            return new UserActionsLoggerWrapper(logger, brinovioLogParams);
        }

        /// <summary>
        /// Расширения для <see cref="LoggerWrapper"/> с харкодом логирования аутентификации пользователя.
        /// </summary>
        /// <example>
        /// Если в клиентском приложении есть сложный процесс Аутентификации, то можно расширить эту цепочку, например:
        /// <code>
        /// logger.Auth().LogWindowsAccountNotFound(model.WindowsAccount, model.UserLogin);
        /// logger.Auth().LogWindowsAccountBlocked(model.WindowsAccount, model.UserLogin);
        /// logger.Auth().LogUserNotFound(model.UserLogin);
        /// // и.т.д
        /// </code>
        /// </example>
        public class AuthLoggerWrapper
        {
            /// <summary>
            /// This instance is shared by every call on this wrapper. The Log... helpers overwrite
            /// its SecurityResult, and later Log calls on the same wrapper keep that value.
            /// </summary>
            private readonly BrinovioLogParams _brinovioLogParams;

            private readonly ILogger _logger;
            public AuthLoggerWrapper(ILogger logger, BrinovioLogParams brinovioLogParams)
            {
                _logger = logger ?? throw new ArgumentNullException(nameof(logger));
                _brinovioLogParams = brinovioLogParams ?? new BrinovioLogParams { JournalType = LogJournalTypeEnum.Authentication };
            }

            public void Log(string resultDescription = null, params object[] args)
            {
                // This goes through the Microsoft.Extensions.Logging Log extension, which ends in
                // LoggerWrapper.Log<TState>. Using Denied rather than Success, for example,
                // changes both the level and the SecurityResult property of the entry.
                new LoggerWrapper(_logger, _brinovioLogParams).Log(_brinovioLogParams.SecurityResult.LogLevel, resultDescription, args);
            }

            public void Log(Exception ex, string resultDescription = null, params object[] args)
            {
                new LoggerWrapper(_logger, _brinovioLogParams).Log(_brinovioLogParams.SecurityResult.LogLevel, ex, resultDescription, args);
            }

            public void LogSuccessLogin(string userLogin)
            {
                // The result is set before Log, because Log reads the level from it.
                _brinovioLogParams.SecurityResult = SecurityResult.Success;
                Log("Пользователь успешно аутентифицирован. User Login: '{login}' ", userLogin);
            }

            public void LogWindowsAccountNotFound(string windowsLogin, string userLogin)
            {
                // All the failure helpers below use Denied, so they share Denied's log level and
                // title.
                _brinovioLogParams.SecurityResult = SecurityResult.Denied;
                Log("Windows Account не найден. Windows Account: {windowsLogin}; User Login: '{login}' ", windowsLogin, userLogin);
            }

            public void LogWindowsAccountBlocked(string windowsLogin, string userLogin)
            {
                _brinovioLogParams.SecurityResult = SecurityResult.Denied;
                Log("Windows Account заблокирован. Windows Account: {windowsLogin}; User Login: '{login}' ", windowsLogin, userLogin);
            }

            public void LogUserNotFound(string userLogin)
            {
                _brinovioLogParams.SecurityResult = SecurityResult.Denied;
                // The "@" in the template asks Serilog to capture the value by structure. For a
                // plain string this gives the same value as the other helpers.
                Log("Пользователь не найден. User Login: '{@login}' ", userLogin);
            }

            public void LogUserBlocked(string userLogin)
            {
                _brinovioLogParams.SecurityResult = SecurityResult.Denied;
                Log("Пользователь заблокирован. User Login: '{@login}' ", userLogin);
            }

            public void LogIncorectPassword(string userLogin)
            {
                _brinovioLogParams.SecurityResult = SecurityResult.Denied;
                Log("Некорректный пароль. User Login: '{@login}' ", userLogin);
            }

            public void LogEmailNotComfirm(string userLogin)
            {
                _brinovioLogParams.SecurityResult = SecurityResult.Denied;
                Log("Email не подтвержден. User Login: '{@login}' ", userLogin);
            }
        }

        /// <summary>
        /// Расширения для <see cref="LoggerWrapper"/> с харкодом логирования пользовательских действий.
        /// </summary>
        public class UserActionsLoggerWrapper
        {
            private readonly BrinovioLogParams _brinovioLogParams;

            private readonly ILogger _logger;
            public UserActionsLoggerWrapper(ILogger logger, BrinovioLogParams brinovioLogParams)
            {
                _logger = logger ?? throw new ArgumentNullException(nameof(logger));
                _brinovioLogParams = brinovioLogParams ?? new BrinovioLogParams { JournalType = LogJournalTypeEnum.UserActions };
            }

            /// <summary>
            /// Works like AuthLoggerWrapper.Log, but has no helpers that change the result. The
            /// level comes from the security result passed to UserActions.
            /// </summary>
            public void Log(string resultDescription = null, params object[] args)
            {
                new LoggerWrapper(_logger, _brinovioLogParams).Log(_brinovioLogParams.SecurityResult.LogLevel, resultDescription, args);
            }

            public void Log(Exception ex, string resultDescription = null, params object[] args)
            {
                new LoggerWrapper(_logger, _brinovioLogParams).Log(_brinovioLogParams.SecurityResult.LogLevel, ex, resultDescription, args);
            }
        }
    }
}
