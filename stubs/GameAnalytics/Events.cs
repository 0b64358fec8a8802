// Stand-in for the GameAnalytics SDK event classes (GameAnalyticsSDK.Events.GA_Design, GA_Progression, GA_Business): plain, print and record what they are given.
namespace GameAnalyticsSDK
{
    /// <summary>
    /// The SDK keeps these in the namespace GameAnalyticsSDK.Events; GameManager reaches them as
    /// Events.GA_Design with only "using GameAnalyticsSDK;", which binds to a type, not a nested
    /// namespace, so here Events is a class holding them.
    /// </summary>
    public static class Events
    {
        public static class GA_Design
        {
            public static void NewEvent(string eventName)
            {
                GameAnalytics.Record("design " + eventName);
            }
        }

        public static class GA_Progression
        {
            public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
            {
                GameAnalytics.Record("progression " + progressionStatus + " " + progression01 + ":" + progression02 + ":" + progression03 + " score " + score);
            }
        }

        public static class GA_Business
        {
            public static void NewEvent(string currency, int amount, string itemType, string itemId, string cartType)
            {
                GameAnalytics.Record("business " + amount + " " + currency + " " + itemType + ":" + itemId + " cart " + cartType);
            }
        }
    }
}
