/*
 * Routes speech requests to a German or English speaker, each wrapping its own Android
 * text-to-speech engine.
 */
using Android.OS;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Exceptions;

namespace Bueffeln.Droid
{
    public class TextToSpeech : ITextToSpeech
    {
        private TextToSpeechEn speakerEn;
        private TextToSpeechDe speakerDe;

        public void Init()
        {
            // Speakers are created only on API level 26 or later, where AudioFocusRequestClass
            // exists; Speak expects Init to have created them.
            if (IsTextToSpeechAvailable())
            {
                speakerEn = new TextToSpeechEn();
                speakerDe = new TextToSpeechDe();
            }
        }

        public bool IsTextToSpeechAvailable()
        {
            return ((int)Android.OS.Build.VERSION.SdkInt >= 26);
        }

        public void Speak(TextToSpeechLanguage language, string text)
        {
            // Languages other than German and English fall out of the switch, and nothing is
            // spoken.
            switch (language)
            {
                case TextToSpeechLanguage.German:
                    // LanguageExists is set later by the engine's OnInit callback, so a call right
                    // after Init can throw even when the language is installed.
                    if (speakerDe.LanguageExists)
                    {
                        speakerDe.Speak(text);
                        return;
                    }
                    else
                    {
                        throw new LanguageNotInstalledException("German") { Language = TextToSpeechLanguage.German };
                    }
                case TextToSpeechLanguage.English:
                    if (speakerEn.LanguageExists)
                    {
                        speakerEn.Speak(text);
                        return;
                    }
                    else
                    {
                        throw new LanguageNotInstalledException("Englisch") { Language = TextToSpeechLanguage.English };
                    }
            }
        }
    }
}
