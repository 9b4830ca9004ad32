/*
 * Runs a WMI query and returns one property of each result object as a string, keeping only
 * objects in which two other properties are non-null. An exception on one object is logged and
 * that object is skipped. A failure of the query itself is logged, and the names collected so far
 * are returned, possibly none.
 */
using System;
using System.Collections.Generic;
using System.Management;

internal sealed class WmiDeviceReader : INameProvider
{
	List<string> INameProvider.GetNames()
	{
		List<string> list = new List<string>();
		try
		{
			using ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringResolver.ResolveString(-1973148510));
			using ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = managementObjectSearcher.Get().GetEnumerator();
			while (managementObjectEnumerator.MoveNext())
			{
				ManagementBaseObject current = managementObjectEnumerator.Current;
				try
				{
					ManagementObject managementObject = current as ManagementObject;
					if (managementObject != null && managementObject[StringResolver.ResolveString(-1973148599)] != null && managementObject[StringResolver.ResolveString(-1973148561)] != null)
					{
						// If this property is null, ToString throws and the inner catch logs it,
						// skipping only this object.
						string item = managementObject[StringResolver.ResolveString(-1973328908)].ToString();
						list.Add(item);
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.LogException(e, false);
				}
			}
		}
		catch (Exception e2)
		{
			ExceptionReporter.LogException(e2, false);
		}
		return list;
	}
}
