// Stand-in for FullInspector, a Unity editor asset that no registry serves: the base classes and
// inspector attributes the game's files use. The inspector itself is not rebuilt.
using System;
using UnityEngine;

namespace FullInspector
{
	public class BaseBehavior : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}
	}

	[Serializable]
	public class BaseObject
	{
	}

	public class BaseScriptableObject : ScriptableObject
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class InspectorNameAttribute : Attribute
	{
		private readonly string _displayName;

		public InspectorNameAttribute(string displayName)
		{
			_displayName = displayName;
		}

		public string DisplayName
		{
			get { return _displayName; }
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class InspectorShowIfAttribute : Attribute
	{
		private readonly string _conditionalMemberName;

		public InspectorShowIfAttribute(string conditionalMemberName)
		{
			_conditionalMemberName = conditionalMemberName;
		}

		public string ConditionalMemberName
		{
			get { return _conditionalMemberName; }
		}
	}
}
