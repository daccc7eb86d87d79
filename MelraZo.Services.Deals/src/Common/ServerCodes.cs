/*
 * Groups three named integer result codes as compile-time constants.
 */
namespace MelraZo.Services.Deals.Common
{
    static class ServerCodes
    {
        public const int Success = 1;
        public const int ZSilverAlreadyClaimed = -7;
        public const int AuthenticationInvalid = 10005;
    }
}
