/*
 * Turns a sound type into a set of embedded wav files, picks one at random, loads its bytes and
 * passes them to the sound handler service. Nothing plays when the app-sound setting is off, and
 * errors are reported rather than thrown to the caller.
 */
using System;
using Bueffeln.Shared;

namespace Bueffeln.Logic
{
    public class SoundHelper : ISoundHelper
    {

        /// <summary>
        /// One Random instance is reused across calls, so the choice among a type's files varies
        /// from call to call.
        /// </summary>
        Random random = new Random();

        public void Play(SoundType soundType)
        {
            try
            {

                // The setting is read on every call, so toggling it affects the very next sound.
                if (!BueffelnHelper.GetSettings().PlayAppSounds)
                    return;

                // Sound types without a case here fall through and play nothing.
                switch (soundType)
                {
                    case SoundType.Correct:
                        this.Play(new string[] { "richtig01.wav", "richtig02.wav" });
                        break;
                    case SoundType.False:
                        this.Play(new string[] { "falsch01.wav", "falsch02.wav" });
                        break;
                    // Wichtig and Warning share the same file.
                    case SoundType.Wichtig:
                        this.Play(new string[] { "fragemerken.wav" });
                        break;
                    case SoundType.Warning:
                        this.Play(new string[] { "fragemerken.wav" });
                        break;
                    case SoundType.ClickSoundSoft:
                        this.Play(new string[] { "klick.wav" });
                        break;
                    case SoundType.ZuklappenImGroßen:
                        this.Play(new string[] { "aufklappen.wav" });
                        break;
                    case SoundType.SwitchBox:
                        this.Play(new string[] { "schalter.wav" });
                        break;
                    case SoundType.MarkiereAntwort:
                        this.Play(new string[] { "ankreuzen01.wav" });
                        break;
                    case SoundType.Next:
                        this.Play(new string[] { "weiter01.wav", "weiter02.wav", "weiter03.wav" });
                        break;
                    case SoundType.NewVersionAvaiable:
                        this.Play(new string[] { "521638__sampleuser__windoot.wav", "521639__sampleuser__winbrass.wav",
                    "521640__sampleuser__winbanjo.wav","521643__sampleuser__wingrandpiano.wav","521644__sampleuser__winfretless.wav",
                "521645__sampleuser__winfantasia.wav","521646__sampleuser__winmutedguitar.wav" });
                        break;
                }
            }catch(Exception  ex)
            {
                // Failures from settings, loading or playback are swallowed after reporting, so a
                // sound error never interrupts the calling UI flow.
                ExceptionHandler.ReportBackgroundException(ex, "SoundHelper: Play()");
            }
        }

        private void Play(string[] files)
        {
            // The upper bound is exclusive: with three files, fileID is 0, 1 or 2. An empty array
            // would make files[fileID] throw.
            int fileID = random.Next(0, files.Length);
            var stream = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadSoundFromConfig(files[fileID]).ToByteArray();
            BueffelnHelper.GetService<ISoundHandler>().PlaySound(stream);
        }

    }
}
