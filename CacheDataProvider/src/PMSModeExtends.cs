/*
 * Folds each fine-grained pedalling-monitor detail mode into one of three coarse PMS_MODE groups.
 * The three POWER main and sub modes mean dual power meter. The eight pedaling modes, including
 * the private and HS ones, mean pedalling monitor. The two one-side modes mean single power meter.
 */
using CacheDataProvider;

namespace CacheDataProvider
{
	public static class PMSModeExtends
	{
		public static PMS_MODE GetMode(this PMS_DETAIL_MODE detailMode)
		{
			switch(detailMode)
			{
				case PMS_DETAIL_MODE.POWER_MAIN:
				case PMS_DETAIL_MODE.POWER_SUB:
				case PMS_DETAIL_MODE.POWER_MAIN_WITHOUT_SUB:
					return PMS_MODE.DUAL_POWER_METER;
				case PMS_DETAIL_MODE.PEDALING_RIGHT:
				case PMS_DETAIL_MODE.PEDALING_LEFT:
				case PMS_DETAIL_MODE.PEDALING_RIGHT_HS:
				case PMS_DETAIL_MODE.PEDALING_LEFT_HS:
				case PMS_DETAIL_MODE.PRIVATE_PEDALING_RIGHT:
				case PMS_DETAIL_MODE.PRIVATE_PEDALING_LEFT:
				case PMS_DETAIL_MODE.PRIVATE_PEDALING_RIGHT_HS:
				case PMS_DETAIL_MODE.PRIVATE_PEDALING_LEFT_HS:
					return PMS_MODE.PEDALLING_MONITOR_MODE;
				case PMS_DETAIL_MODE.POWER_ONE_SIDE_RIGHT:
				case PMS_DETAIL_MODE.POWER_ONE_SIDE_LEFT:
					return PMS_MODE.SINGLE_POWER_METER;
			}

			// Any detail mode that no case above names ends up here.
			return PMS_MODE.UNKNOWN;
		}
	}
}
