/*
 * Speaks German text through an Android TextToSpeech engine and holds transient, duck-allowing
 * audio focus while it talks. Construction starts the engine, whose OnInit callback sets
 * LanguageExists once German data is usable. Speak requests focus and flushes the queue with a
 * fixed utterance id. ProgressListener reports when that utterance ends or fails, and
 * OnUtteranceCompleted then abandons focus. Calling Speak again with the same text while it is
 * still speaking stops it instead.
 */
using Android.Media;
using Android.OS;
using Android.Speech.Tts;
using Java.Util;
using System;
using static Android.Media.AudioManager;

namespace Bueffeln.Droid
{
    public class TextToSpeechDe : Java.Lang.Object, Android.Speech.Tts.TextToSpeech.IOnInitListener, IOnAudioFocusChangeListener
    {
        private Android.Speech.Tts.TextToSpeech speaker;
        /// <summary>
        /// Static, so every instance shares it and each constructor reassigns it.
        /// </summary>
        public static AudioManager audioManager;
        private UtteranceProgressListener listener;
        private const string utteranceID = "utterance_de_id";
        private AudioFocusRequestClass frequestClass;

        public bool LanguageExists { get; set; }

        //Ist nötig da mehrmals an den Service "Stop" gesendet wird.
        private string textcurrent = "";

        public TextToSpeechDe()
        {
            LanguageExists = false;
            audioManager = (AudioManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.AudioService);
            speaker = new Android.Speech.Tts.TextToSpeech(Android.App.Application.Context, this);
            // The progress listener releases audio focus when an utterance finishes.
            listener = new ProgressListener(this);
            speaker.SetOnUtteranceProgressListener(listener);
            // Built once and reused, since abandoning focus needs the same request object that was
            // used to request it.
            frequestClass = new AudioFocusRequestClass.Builder(AudioFocus.GainTransientMayDuck)
               .SetAudioAttributes(new AudioAttributes.Builder().SetLegacyStreamType(Stream.Music).Build())
               .SetOnAudioFocusChangeListener(this)
               .Build();
        }

        public void Speak(string text)
        {
            // The same text while speaking toggles speech off. Different text falls through and
            // replaces the current utterance, because QueueMode.Flush drops anything queued or
            // playing.
            if (speaker.IsSpeaking && textcurrent == text)
            {
                //Zweiter Klick == Stopausführung
                speaker.Stop();
                //Release the Audio Resources
                ReleaseAudioResources();
                return;
            }

            var result = audioManager.RequestAudioFocus(frequestClass);
            textcurrent = text;
            speaker.Speak(text, QueueMode.Flush, null, utteranceID);
        }

        public void ReleaseAudioResources()
        {
            // listener is set in the constructor, so focus is abandoned on each call.
            if (listener != null)
            {
                audioManager.AbandonAudioFocusRequest(frequestClass);
            }
        }

        public void OnInit([Android.Runtime.GeneratedEnum] OperationResult status)
        {
            try
            {
                if (status.Equals(OperationResult.Success))
                {
                    var result = this.speaker.SetLanguage(Locale.German);
                    
                    // Only MissingData and NotSupported count as unavailable; any other result,
                    // including a country-specific match, marks German as usable. On failure
                    // LanguageExists stays false.
                    if (result != LanguageAvailableResult.MissingData && result != LanguageAvailableResult.NotSupported)
                    {
                        LanguageExists = true;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportBackgroundException(ex, "Fehler in OnInit in TextToSpeechDe");
            }
        }

        private class ProgressListener : UtteranceProgressListener
        {
            private readonly TextToSpeechDe owner;

            public ProgressListener(TextToSpeechDe owner)
            {
                this.owner = owner;
            }

            public override void OnStart(string utteranceId)
            {
            }

            public override void OnDone(string utteranceId)
            {
                owner.OnUtteranceCompleted(utteranceId);
            }

            public override void OnError(string utteranceId)
            {
                owner.OnUtteranceCompleted(utteranceId);
            }
        }

        public void OnUtteranceCompleted(string utteranceId)
        {
            // Every utterance this class starts uses the same constant id, so finishing or failing
            // any of them releases focus.
            if (utteranceId == utteranceID)
            {
                ReleaseAudioResources();
            }
        }

        public void OnAudioFocusChange([Android.Runtime.GeneratedEnum] AudioFocus focusChange)
        {
            // Focus changes are received, but every case only breaks, so no state here changes.
            switch (focusChange)
            {
                case AudioFocus.Gain:
                    break;
                case AudioFocus.GainTransient:
                    break;
                case AudioFocus.None:
                    break;
                case AudioFocus.GainTransientMayDuck:
                    break;
                case AudioFocus.Loss:
                    break;
                case AudioFocus.LossTransient:
                    break;
                case AudioFocus.LossTransientCanDuck:
                    break;
            }
        }
    }
}
