// Stands in for Bueffeln.Droid's SoundHandler (MediaPlayer): there is no speaker here, so each sound is recorded
// and its playback ends on the next turn of the main thread.
using System;
using Xamarin.Forms;

namespace Bueffeln.Platform
{
    public class SoundHandler : ISoundHandler
    {
        bool playing;
        int playback;
        Action actionAfterFinished;

        public void PlaySound(byte[] soundData, Action afterFinished = null, bool isCancelAllowed = true)
        {
            // A running sound is stopped only when cancelling is allowed, and its callback runs as
            // if it had ended; otherwise the new request is dropped.
            if (playing && isCancelAllowed)
            {
                actionAfterFinished?.Invoke();
            }
            else if (!isCancelAllowed && playing)
            {
                return;
            }
            playing = true;
            actionAfterFinished = afterFinished;
            int current = ++playback;
            PlatformInit.Record("play sound (" + (soundData?.Length ?? 0) + " bytes)");

            Device.BeginInvokeOnMainThread(() =>
            {
                if (playing && current == playback)
                {
                    playing = false;
                    afterFinished?.Invoke();
                }
            });
        }

        public void StopSound()
        {
            if (playing)
            {
                PlatformInit.Record("stop sound");
                actionAfterFinished?.Invoke();
                playing = false;
            }
        }
    }
}
