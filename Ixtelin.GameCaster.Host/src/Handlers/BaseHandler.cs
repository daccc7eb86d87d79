using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Host.Handlers
{
    /// <summary>
    /// A handler of one message type between the client and the host process. Exports carry the
    /// message type as their contract name: [Export("Type", typeof(IHandler))].
    /// </summary>
    public interface IHandler
    {
        Task<HandleResult> HandleAsync(string data);
    }

    /// <summary>
    /// HandleAsync runs HandleSync unless a handler overrides it.
    /// </summary>
    public abstract class BaseHandler : IHandler
    {
        public virtual Task<HandleResult> HandleAsync(string data)
        {
            return Task.FromResult(HandleSync(data));
        }

        protected virtual HandleResult HandleSync(string data)
        {
            return null;
        }
    }

    public enum HandleResultType
    {
        Success,
        Failure,
        JSON
    }

    /// <summary>
    /// The answer sent back as the "Result" message.
    /// </summary>
    public class HandleResult
    {
        public HandleResult(HandleResultType resultType, object data)
        {
            ResultType = resultType;
            Data = data;
        }

        public HandleResultType ResultType { get; set; }

        public object Data { get; set; }
    }
}
