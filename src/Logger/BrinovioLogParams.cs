/*
 * Carries the journal type, operation name and security result that LoggerWrapper attaches to log
 * events.
 */
namespace BRINOVIO.Common.Logger
{
    /// <summary>
    /// Параметры логирования.
    /// </summary>
    public class BrinovioLogParams
    {
        public LogJournalTypeEnum JournalType { get; set; }

        public string EventOperation { get; set; }

        public SecurityResult SecurityResult { get; set; } = SecurityResult.None;
    }
}
