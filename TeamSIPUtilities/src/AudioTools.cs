using System.Media;
using System.Threading.Tasks;

namespace TeamSIPUtilities
{
    public static class AudioTools
    {
        /// <summary>
        /// Plays a wave file without blocking the caller; a missing or unplayable file is ignored.
        /// </summary>
        public static Task PlayWavAsync(string path)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (SoundPlayer player = new SoundPlayer(path))
                        player.PlaySync();
                }
                catch (System.Exception)
                {
                }
            });
        }
    }
}
