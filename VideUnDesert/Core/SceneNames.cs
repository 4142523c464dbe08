/*
 * Gathers scene names as string constants so loaders share one spelling.
 */
namespace VideUnDesert.Core
{
    public static class SceneNames
    {
        public const string Boot = "Boot";
        public const string MainMenu = "MainMenu";
        public const string Game = "Game";
    }
}
