// Stand-in for Google Play services (Com.Google.Android.Gms.Common.Api.PendingResult<R>, a JNI binding of the Play Games plugin): no Java side here; the project only names it.
namespace Com.Google.Android.Gms.Common.Api
{
    public class PendingResult<R> where R : Result
    {
    }
}
