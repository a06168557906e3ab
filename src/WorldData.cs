/*
 * Asset listing the inner worlds; each entry's Load must be called before its levels are used.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;
using FullSerializer;

[System.Serializable]
public class WorldData : BaseScriptableObject
{
	[fsIgnore]
	public List<InnerWorldData> InnerWorlds
	{
		get { return _innerWorlds; }
	}

	[SerializeField]
	private List<InnerWorldData> _innerWorlds;
}
