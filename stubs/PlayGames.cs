// Stand-in for the Google Play Games plug-in: configuring and activating it only logs.
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) => Debug.Log("Play Games configured");
        public static void Activate() => Debug.Log("Play Games activated as the social platform");
    }
}
