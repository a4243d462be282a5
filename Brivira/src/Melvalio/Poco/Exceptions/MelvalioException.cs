/*
 * Exception whose message is also kept in HumanReadableMessage, with an optional inner exception
 * for the cause.
 */
using System;

namespace Melvalio.Poco.Exceptions
{
    public class MelvalioException : Exception
    {
        public MelvalioException(string humanReadableMessage, Exception innerException = null)
            : base(humanReadableMessage, innerException)
        {
            HumanReadableMessage = humanReadableMessage;
        }

        public string HumanReadableMessage { get; }
    }
}
