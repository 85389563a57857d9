/*
 * IsHigh reports whether flag and configs share at least one set bit, and IsLow is its exact
 * negation.
 */
namespace CacheDataProvider
{
	public static class CycleComputerFlagsExtends
	{
		public static bool IsHigh(this CYCLE_COMPUTER_CONFIGS configs, long flag)
		{
			return ((flag & (long)configs) != 0);
		}

		public static bool IsLow(this CYCLE_COMPUTER_CONFIGS configs, long flag)
		{
			return ((flag & (long)configs) == 0);
		}
	}
}
