// Stand-in for the native memory query plug-in (NativeUtils): answers with this process's working set as the operating system reports it.
using System;

public static class NativeUtils
{
	/// <summary>Bytes of physical memory the process uses (Environment.WorkingSet), capped at int.MaxValue.</summary>
	public static int GetCurrentMemoryBytes()
	{
		long bytes = Environment.WorkingSet;
		return bytes > int.MaxValue ? int.MaxValue : (int)bytes;
	}
}
