/*
 * Two service modes, Outside and Inside, as returned by IAccountService.GetServiceMode.
 */
namespace MelraZo.Interfaces.Account.Model
{
    public enum AccountServiceModes
    {
        Outside,
        Inside,
    }
}
