using Microsoft.Xna.Framework.Media;

namespace GP.Audio
{
    /// <summary>
    /// A song of the music rotation: its index orders the rotation, and only enabled songs are
    /// played.
    /// </summary>
    public class SongItem
    {
        public Song Song { get; private set; }
        public int Index { get; private set; }
        public bool IsEnabled { get; set; }

        public SongItem(Song song, int index)
        {
            Song = song;
            Index = index;
        }
    }
}
