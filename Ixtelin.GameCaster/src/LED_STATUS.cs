/*
 * LED states. The explicit 0x10 on STATUS_ON_RED makes later members count on from it, so
 * STATUS_ON_GREEN is 0x11 and STATUS_FLASH_BREETH_GREEN is 0x18.
 */
namespace Ixtelin.GameCaster
{
    public enum LED_STATUS
    {
        STATUS_OFF,
        STATUS_ON,
        STATUS_ON_RED = 0x10,
        STATUS_ON_GREEN,

        STATUS_FLASH_RED_05S,
        STATUS_FLASH_GREEN_1S,

        STATUS_FLASH_RED_01S,
        STATUS_FLASH_GREEN_01S,
        STATUS_FLASH_ROTATION,

        STATUS_FLASH_BREETH_RED,
        STATUS_FLASH_BREETH_GREEN
    }
}
