// Stand-in for the licence check, which is not part of the back end's source: it always refuses.
using System;

namespace JalraNo.Feedsource.Model
{
	public static class License
	{
		public static bool IsValid()
		{
			return false;
		}

		public static DateTime GetExpiry()
		{
			return DateTime.MinValue;
		}
	}
}
