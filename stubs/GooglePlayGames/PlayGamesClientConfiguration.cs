// Stand-in for Google Play Games (GooglePlayGames.BasicApi.PlayGamesClientConfiguration): plain, the features asked for at start.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        readonly bool enableSavedGames_;

        PlayGamesClientConfiguration(bool enableSavedGames)
        {
            enableSavedGames_ = enableSavedGames;
        }

        public bool EnableSavedGames
        {
            get { return enableSavedGames_; }
        }

        public class Builder
        {
            bool enableSavedGames_;

            public Builder EnableSavedGames()
            {
                enableSavedGames_ = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(enableSavedGames_);
            }
        }
    }
}
