using System;
using MW2.Managers.Network;

namespace MW2.Managers
{
	/// <summary>
	/// Converts server times for display.
	/// </summary>
	public class TimeManager : BaseManager<TimeManager>
	{
		public TimeManager() : base()
		{
		}

		/// <summary>
		/// A Java timestamp counts milliseconds since 1970-01-01 UTC; the result is local time.
		/// </summary>
		public static DateTime JavaTimeStampToDateTime(long javaTimeStamp)
		{
			return TimeSyncCore.Jan1st1970.AddMilliseconds(javaTimeStamp).ToLocalTime();
		}

		/// <summary>
		/// "HH:mm" for a time of today, otherwise the date as well: "dd.MM.yyyy HH:mm".
		/// </summary>
		public static string DateTimeToText(DateTime dateTime)
		{
			if (dateTime.Date == DateTime.Now.Date)
			{
				return dateTime.ToString("HH:mm");
			}
			return dateTime.ToString("dd.MM.yyyy HH:mm");
		}
	}
}
