/*
 * Plays raw sound bytes with an optional completion Action and a cancel flag that defaults to
 * true, and stops playback.
 */
using System;

namespace Bueffeln
{
    public interface ISoundHandler
    {
        void PlaySound(byte[] soundData, Action afterFinished = null, bool isCancelAllowed = true);
        void StopSound();
    }
}
