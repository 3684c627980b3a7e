/*
 * Exception with a message and a settable Language; the constructor leaves Language at the enum's
 * default, so callers have to assign it separately.
 */
using Bueffeln.Dtos.Enums;
using System;

namespace Bueffeln.Dtos.Exceptions
{
    public class LanguageNotInstalledException : Exception
    {
        public TextToSpeechLanguage Language { get; set; }

        public LanguageNotInstalledException(string message)
            : base(message)
        {
        }
    }
}
