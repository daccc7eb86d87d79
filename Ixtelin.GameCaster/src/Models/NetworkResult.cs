namespace Ixtelin.GameCaster.Models
{
    /// <summary>
    /// A result that also tells whether the call failed for want of network.
    /// </summary>
    public class NetworkResult<T>
    {
        public NetworkResult()
        {
        }

        public NetworkResult(T result)
        {
            Result = result;
        }

        public NetworkResult(T result, bool isNetworkErr)
        {
            Result = result;
            IsNetworkErr = isNetworkErr;
        }

        public T Result { get; set; }

        public bool IsNetworkErr { get; set; }
    }
}
