/*
 * Entry for a selectable vehicle: its prefab, icon and locked state. Unlocking is saved in
 * PlayerPrefs under a key built from the prefab's name.
 */
using UnityEngine;
using FullInspector;
using FullSerializer;

[System.Serializable]
public class VehicleData : BaseObject
{
	[fsIgnore]
	public bool Locked
	{
		// Example: a prefab named Pod counts as unlocked once the key unlocked-Pod exists,
		// whatever _locked holds; setting true never removes that key.
		get { return _locked && !PlayerPrefs.HasKey("unlocked-" + _prefab.name); }
		set
		{
			_locked = value;

			if(_locked)
				return;

			PlayerPrefs.SetInt("unlocked-" + _prefab.name, 1);
			PlayerPrefs.Save();
		}
	}

	[fsIgnore]
	public GameObject Prefab
	{
		get { return _prefab; }
	}

	[fsIgnore]
	public Sprite Icon
	{
		get { return _icon; }
	}


	[SerializeField]
	private bool _locked;

	[SerializeField]
	private GameObject _prefab;

	[SerializeField]
	private Sprite _icon;
}
