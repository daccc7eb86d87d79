namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// ErrorMessage is only meaningful when IsSuccess is false.
    /// </summary>
    public class ShareResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }
}
