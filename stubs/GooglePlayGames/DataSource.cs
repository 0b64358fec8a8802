// Stand-in for Google Play Games (GooglePlayGames.BasicApi.DataSource): where a read may come from.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly,
    }
}
