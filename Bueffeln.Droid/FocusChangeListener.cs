/*
 * Receives Android audio focus changes through IOnAudioFocusChangeListener, deriving from
 * Java.Lang.Object so the Android side can hold the instance. The switch names every AudioFocus
 * value, and each case only breaks, so no focus change alters any state.
 */
using Android.Media;

using Java.Lang;

using static Android.Media.AudioManager;

namespace Bueffeln.Droid
{
    public class FocusChangeListener : Object, IOnAudioFocusChangeListener
    {
        public void OnAudioFocusChange([Android.Runtime.GeneratedEnum] AudioFocus focusChange)
        {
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
