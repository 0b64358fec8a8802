// Stand-in for Google Play Games (GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate): the description and play time written with a save; the stand-in's slots keep only their bytes, so it holds nothing.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }
}
