/*
 * Authentication outcomes with explicit values: None 0, Failed 1, Succeed 2, Canceled 3.
 */
namespace Ixtelin.GameCaster.Common.InputInterface
{
    public enum AuthResults
    {
        None = 0,
        Failed = 1,
        Succeed = 2,
        Canceled = 3
    }
}
