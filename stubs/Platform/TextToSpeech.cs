// Stands in for Bueffeln.Droid's TextToSpeech (German and English speech engines): this machine has no speaker,
// so what would be said is recorded.
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Exceptions;

namespace Bueffeln.Platform
{
    public class TextToSpeech : ITextToSpeech
    {
        bool initialized;

        public void Init()
        {
            initialized = true;
        }

        public bool IsTextToSpeechAvailable()
        {
            return true;
        }

        /// <summary>Throws LanguageNotInstalledException before Init, as the phone does while its engine is not ready.</summary>
        public void Speak(TextToSpeechLanguage language, string text)
        {
            if (!initialized)
            {
                throw new LanguageNotInstalledException(language.ToString()) { Language = language };
            }
            PlatformInit.Record("speak " + language + ": " + text);
        }
    }
}
