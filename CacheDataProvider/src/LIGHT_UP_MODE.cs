/*
 * Light modes as single-bit flags in a uint, so several can be ORed into one mask; the built-in
 * modes use bits 0 through 14.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum LIGHT_UP_MODE : uint
    {
        OFF = 0x0001,
        STEADY_81_100 = 0x0002,
        STEADY_61_80 = 0x0004,
        STEADY_41_60 = 0x0008,
        STEADY_21_40 = 0x0010,
        STEADY_0_20 = 0x0020,
        SLOW_FLASH = 0x0040,
        FAST_FLASH = 0x0080,
        RANDOM_FLASH = 0x0100,
        AUTO = 0x0200,
        LEFT_SELF_CANCELLING = 0x0400,
        LEFT_ON_GOING = 0x0800,
        RIGHT_SELF_CANCELLING = 0x1000,
        RIGHT_ON_GOING = 0x2000,
        HAZARD_LIGHT = 0x4000,

        /// <summary>
        /// The custom modes continue the bit sequence from bit 15 up to bit 30, and no member uses
        /// bit 31.
        /// </summary>
        CUSTOM_1 = 1 << 15,
        CUSTOM_2 = 1 << 16,
        CUSTOM_3 = 1 << 17,
        CUSTOM_4 = 1 << 18,
        CUSTOM_5 = 1 << 19,
        CUSTOM_6 = 1 << 20,
        CUSTOM_7 = 1 << 21,
        CUSTOM_8 = 1 << 22,
        CUSTOM_9 = 1 << 23,
        CUSTOM_10 = 1 << 24,
        CUSTOM_11 = 1 << 25,
        CUSTOM_12 = 1 << 26,
        CUSTOM_13 = 1 << 27,
        CUSTOM_14 = 1 << 28,
        CUSTOM_15 = 1 << 29,
        CUSTOM_16 = 1 << 30,
    }
}
