/*
 * Single-method contract that accepts a string to log.
 */
namespace Ixtelin.GameCaster.Common.InputInterface
{
    public interface IGamecasterLogger
    {
        void PrintLog(string content);
    }
}
