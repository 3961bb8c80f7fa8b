/*
 * Small helpers that the decompiled host calls: array and string builders, a date comparison,
 * delegate caches that stay null (so each handler builds its own delegate) and "as" casts.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;

namespace PluginHost
{
	internal static class ObjectArrayFactory
	{
		internal static object[] CreateArray(int n)
		{
			return new object[n];
		}
	}

	internal static class ObjectPairConcatenator
	{
		internal static string ConcatTwoObjects(object a, object b)
		{
			return string.Concat(a, b);
		}
	}

	internal static class DateTimeLessThanComparer
	{
		internal static bool IsLessThan(DateTime a, DateTime b)
		{
			return a < b;
		}
	}

	internal static class ThreadStartHolder
	{
		internal static ThreadStart Worker;
	}

	internal static class ActionCache
	{
		internal static Action Instance;
	}

	internal static class ClusterMemberPredicateCache
	{
		internal static Func<ClusterMember, bool> Instance;
	}

	internal static class ListViewItemTryCaster
	{
		internal static ListViewItem TryCast(object x)
		{
			return x as ListViewItem;
		}
	}

	internal static class PluginTryCaster
	{
		internal static Plugin TryCast(object x)
		{
			return x as Plugin;
		}
	}

	internal static class DllPluginTryCaster
	{
		internal static DLLPlugin TryCast(object x)
		{
			return x as DLLPlugin;
		}
	}
}
