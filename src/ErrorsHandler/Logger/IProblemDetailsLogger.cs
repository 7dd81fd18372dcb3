using System;
using BRINOVIO.Common.Exceptions;

namespace BRINOVIO.Common.ErrorsHandler.Logger
{
    /// <summary>
    /// Определяет методы для записи сообщения о проблеме в журнал
    /// </summary>
    public interface IProblemDetailsLogger
    {
        /// <summary>
        /// Записывает сообщение об ошибке в журнал
        /// </summary>
        /// <param name="problemDetails">Обработанный объект ошибки</param>
        /// <param name="exception">Спровоцировавшее ошибку исключение</param>
        void Log(ProblemDetailsEx problemDetails, Exception exception);
    }
}
