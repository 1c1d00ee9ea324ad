/*
 * Converts between DateTime values and whole Unix seconds.
 */
using System;

public class timeUtil
{

	private static DateTime UnixEpoch = new DateTime (1970, 1, 1, 0, 0, 0, 0);

	public static long getUnixTime (DateTime dateTime)
	{
		// The epoch's Kind is Unspecified, and subtraction ignores Kind, so a local time is
		// counted as if it were UTC. Fractional seconds truncate toward zero: 1.9 s gives 1.
		return (long)(dateTime - UnixEpoch).TotalSeconds;
	}

	public static DateTime getDateTime (long unixTime)
	{
		return UnixEpoch.AddSeconds (unixTime);
	}

}
