// Stand-in for Google Play Games (GooglePlayGames.BasicApi.PlayGamesClientConfiguration): plain, the features asked for at start; the stand-in offers saved games either way, so it holds nothing.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
