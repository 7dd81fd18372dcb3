/*
 * Carries a user-facing alert (message, title, level, whether it can be closed and fade seconds)
 * as a JSON-serializable object. Every public constructor goes through Init, which stores the
 * level as the enum member's name rather than its number. The private parameterless constructor is
 * the one Newtonsoft.Json uses, after which the public setters fill the properties.
 */
using Newtonsoft.Json;
using System;
using BRINOVIO.Common.Exceptions;

namespace BRINOVIO.Common.Alerts
{
    public class AlertMessage
    {
        public enum ErrorLevel
        {
            Unknown = 0,
            Warning,
            Error,
            Success,
            Info
        }

        public AlertMessage(ProblemDetailsEx problemData) : this(problemData.Detail, problemData.Title, problemData.Level, true, 0)
        {
        }
        public AlertMessage(string message, string title = "", ErrorLevel level = ErrorLevel.Info, bool canClose = true, int fadeSeconds = 0)
        {
            Init(message, title, level, canClose, fadeSeconds);
        }

        /// <summary>
        /// Accepts a value of any enum type, so a level from another enum keeps its own member
        /// name.
        /// </summary>
        public AlertMessage(string message, string title, Enum level, bool canClose = true, int fadeSeconds = 0)
        {
            Init(message, title, level, canClose, fadeSeconds);
        }

        [JsonConstructor]
        private AlertMessage()
        {
        }
        void Init(string message, string title, Enum level, bool canClose = true, int fadeSeconds = 0)
        {
            // Enum.GetName gives the member name, e.g. ErrorLevel.Warning becomes "Warning"; a
            // value with no named member gives null.
            Level = Enum.GetName(level.GetType(), level);
            Title = title;
            Message = message;
            CanClose = canClose;
            FadeSeconds = fadeSeconds;
        }

        public string Level { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public bool CanClose { get; set; }

        public int FadeSeconds { get; set; }
    }
}
