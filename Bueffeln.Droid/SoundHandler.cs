/*
 * Plays MP3 data one clip at a time through a single MediaPlayer. The playing flag tracks whether
 * a clip is running, and the clip's completion callback is kept so stopping can still call it.
 */
using Android.Media;
using System;

namespace Bueffeln.Droid
{
    public class SoundHandler : ISoundHandler
    {
        bool playing;
        MediaPlayer player;
        Action actionAfterFinished;

        public void PlaySound(byte[] soundData, Action afterFinished = null, bool isCancelAllowed = true)
        {
            try
            {
                // A running clip is stopped and its callback fired before the new one starts; when
                // cancelling is not allowed, the new clip is dropped instead.
                if (playing && isCancelAllowed)
                {
                    player?.Stop();
                    actionAfterFinished?.Invoke();
                }
                else if(!isCancelAllowed && playing)
                {
                    return;
                }
                playing = true;

                // Every clip is written to the same cache file name, overwriting the previous one.
                string file = BueffelnHelper.GetService<IFileHandler>().WriteFileToCache("audio.mp3", soundData);
                player?.Release();
                player = new MediaPlayer();

                player.Prepared +=
                    (sender, args) => player.Start();
                // Completion and error both clear the flag and call this clip's afterFinished; on
                // a synchronous failure the catch does the same and rethrows.
                player.Completion +=
                    (sender, args) =>
                    {
                        (sender as MediaPlayer)?.Release();
                        playing = false;
                        afterFinished?.Invoke();
                    };
                player.Error +=
                    (sender, args) =>
                    {
                        playing = false;
                        afterFinished?.Invoke();
                    };
                player.SetDataSource(file);
                actionAfterFinished = afterFinished;

                player.Prepare();
            }
            catch(Exception)
            {
                playing = false;
                afterFinished?.Invoke();
                throw;
            }
        }

        public void StopSound()
        {
            try
            {
                if (playing)
                {
                    player?.Stop();
                    actionAfterFinished?.Invoke();
                    playing = false;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
