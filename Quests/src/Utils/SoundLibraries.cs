namespace Utils
{
    // The sound banks of MKAudioManager.
    public static class SoundLibraries
    {
        public const string Sounds = "Sounds";
        public const string Music = "Music";
    }
}
