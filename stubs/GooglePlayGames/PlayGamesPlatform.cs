// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): activating it
// records only that it was activated; nobody is ever signed in (Social.localUser stays signed out).
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool Activated { get; private set; }

        public static void Activate()
        {
            Activated = true;
        }
    }
}
