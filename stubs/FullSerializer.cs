// Stand-in for FullSerializer, a Unity asset that no registry serves: the attribute that keeps a
// member out of serialization. The engine stand-in's Resources reader honours it.
using System;

namespace FullSerializer
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class fsIgnoreAttribute : Attribute
	{
	}
}
