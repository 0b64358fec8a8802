namespace UnityPromise
{
    /// <summary>
    /// One promise of a chain as the chain's timeout sees it: the promise it was made from, and a
    /// way to reject it while it is pending.
    /// </summary>
    internal interface IPromiseLink
    {
        bool IsPending { get; }
        IPromiseLink Upstream { get; }
        void Reject(object reason);
    }
}
