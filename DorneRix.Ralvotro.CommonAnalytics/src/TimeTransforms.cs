/*
 * Formats a tick count as hours, minutes, seconds and milliseconds separated by colons.
 */
using System;

namespace DorneRix.Ralvotro.CommonAnalytics
{
	public static class TimeTransforms
	{
		public static string TimeFromTicks(Int64 ticks)
		{
			// Integer division drops any ticks below one millisecond.
			Int64 mSeconds = ticks / TimeSpan.TicksPerMillisecond;
			Int64 hours = mSeconds / (60 * 60 * 1000);
			String _minutes = ((mSeconds - hours * 60 * 60 * 1000) / (60 * 1000)).ToString();
			// Each part is the remainder left after removing the larger units; 3,723,004 ms gives
			// 1 hour, 2 minutes, 3 seconds and 4 ms.
			String seconds = (((mSeconds - hours * 60 * 60 * 1000) - (((mSeconds - (hours * 60 * 60 * 1000)) / (60 * 1000)) * (60 * 1000))) / 1000).ToString();
			String milliSeconds = (((mSeconds - hours * 60 * 60 * 1000)
							   - (((mSeconds - (hours * 60 * 60 * 1000)) / (60 * 1000)) * (60 * 1000)))
								   - ((((mSeconds - hours * 60 * 60 * 1000)
											- (((mSeconds - (hours * 60 * 60 * 1000)) / (60 * 1000)) * (60 * 1000)))
											/ 1000) * 1000)).ToString();

			if (_minutes.Length < 2)
			{
				_minutes = "0" + _minutes;
			}
			if (seconds.Length < 2)
			{
				seconds = "0" + seconds;
			}

			switch (milliSeconds.Length)
			{
				case 1:
					{
						milliSeconds = "00" + milliSeconds;
						break;
					}
				case 2:
					{
						milliSeconds = "0" + milliSeconds;
						break;
					}
			}

			// Hours are neither padded nor capped at 24, so the example above returns
			// "1:02:03:004".
			return hours.ToString() + ":" + _minutes + ":" + seconds + ":" + milliSeconds;
		}
	}
}
