/*
 * Initialises text-to-speech, reports whether it is available, and speaks text in a
 * TextToSpeechLanguage.
 */
using Bueffeln.Dtos.Enums;

namespace Bueffeln
{
    public interface ITextToSpeech
    {
        void Init();
        bool IsTextToSpeechAvailable();

        void Speak(TextToSpeechLanguage language, string text);
    }
}
