/*
 * Plays a sound chosen by SoundType instead of from raw data.
 */
namespace Bueffeln
{
    public interface ISoundHelper
    {
        void Play(SoundType soundType);
    }
}
