// Stand-in for Google Play Games (GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate): the description and play time written with a save.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public struct SavedGameMetadataUpdate
    {
        readonly string description_;
        readonly TimeSpan? playedTime_;

        SavedGameMetadataUpdate(string description, TimeSpan? playedTime)
        {
            description_ = description;
            playedTime_ = playedTime;
        }

        /// <summary>
        /// Null when the description isn't changed.
        /// </summary>
        public string UpdatedDescription
        {
            get { return description_; }
        }

        /// <summary>
        /// Null when the play time isn't changed.
        /// </summary>
        public TimeSpan? UpdatedPlayedTime
        {
            get { return playedTime_; }
        }

        public class Builder
        {
            string description_;
            TimeSpan? playedTime_;

            public Builder WithUpdatedDescription(string description)
            {
                description_ = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                playedTime_ = playedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(description_, playedTime_);
            }
        }
    }
}
