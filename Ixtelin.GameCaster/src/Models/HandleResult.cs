namespace Ixtelin.GameCaster.Models
{
    /// <summary>
    /// A handler's answer to an overlay command: whether it succeeded and the data sent back.
    /// </summary>
    public class HandleResult
    {
        public HandleResult(bool isSuccess, object data)
        {
            IsSuccess = isSuccess;
            Data = data;
        }

        public bool IsSuccess { get; set; }

        public object Data { get; set; }
    }
}
