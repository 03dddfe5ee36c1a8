/*
 * Two scene names, kept as string constants that callers share.
 */
namespace Utils
{
    public static class Scenes
    {
        public const string Home = "Home";
        public const string ToyHome = "ToyHome";
    }
}
