/*
 * Shows one vehicle model at a time from the "Vehicles" resource and lets the player step through
 * the list. Awake restores the index from "vehicle-index" in PlayerPrefs, and disabling saves it.
 * Each step notifies OnVehicleSelected listeners, then displays the vehicle. UnlockCurrentVehicle
 * asks AdvertManager for a rewarded video, and a finished, unskipped view clears Locked on the
 * current vehicle.
 */
using System;
using FullInspector;
using FullSerializer;
using VelraVel;
using RuntimeUtils;
using UnityEngine;

public class VehicleSelect : BaseBehavior
{
	[NonSerialized]
	private int _index;

	[NonSerialized]
	private int _initialIndex;

	[NonSerialized]
	private GameObject _currentVehicle;

	[NonSerialized]
	private VehicleData[] _vehicles;

	[NonSerialized]
	private Action<VehicleData> _onVehicleSelected;

	public event Action<VehicleData> OnVehicleSelected
	{
		add { _onVehicleSelected += value; }
		remove { _onVehicleSelected -= value; }
	}

	private void OnEnable()
	{
		AdvertManager.Instance.OnAdShown += HandleOnOnAdShown;
		AdvertManager.Instance.OnAdFailed += HandleOnOnAdFailed;
	}

	private void OnDisable()
	{
		if (AdvertManager.Instance != null)
		{
			AdvertManager.Instance.OnAdShown -= HandleOnOnAdShown;
			AdvertManager.Instance.OnAdFailed -= HandleOnOnAdFailed;
		}

		// Saving here stores the index whenever the selector is disabled, including when it is
		// destroyed.
		PlayerPrefs.SetInt("vehicle-index", _index);
		PlayerPrefs.Save();
	}

	protected override void Awake()
	{
		base.Awake();

		var vehicleData = Resources.Load<VehicleSelectData>("Vehicles");
		if (vehicleData != null)
		{
			_vehicles = vehicleData.Vehicles.ToArray();
		}

		_initialIndex = _index = PlayerPrefs.GetInt("vehicle-index", 0);
		ShowVehicle(_initialIndex);
	}

	public void NextVehicle()
	{
		// GetCount gets the bounds 0 and _vehicles.Length - 1; listeners hear of the new vehicle
		// before it is shown.
		_index = (_index + 1).GetCount(0, _vehicles.Length - 1);

		if (_onVehicleSelected != null)
		{
			_onVehicleSelected(_vehicles[_index]);
		}

		ShowVehicle(_index);
	}

	public void PreviousVehicle()
	{
		_index = (_index - 1).GetCount(0, _vehicles.Length - 1);

		if (_onVehicleSelected != null)
		{
			_onVehicleSelected(_vehicles[_index]);
		}

		ShowVehicle(_index);
	}

	public void UnlockCurrentVehicle()
	{
		AdvertManager.Instance.ShowUnityAdvertisement(this, "rewardedVideo");
	}

	private void ShowVehicle(int index)
	{
		if (_currentVehicle != null)
		{
			_currentVehicle.SetActive(false);
			_currentVehicle = null;
		}

		string vehicleName = _vehicles[index].Prefab.name;

		// Children are matched by the prefab's name, so each vehicle is instantiated once and
		// reused on later visits.
		foreach (Transform child in transform)
		{
			if (!child.name.Equals(vehicleName))
				continue;

			_currentVehicle = child.gameObject;

			break;
		}

		if (_currentVehicle == null)
		{
			// New instances are parented here and reset to unit scale and the local origin, so
			// every vehicle sits in the same spot.
			_currentVehicle = Instantiate(_vehicles[index].Prefab);
			_currentVehicle.transform.parent = transform;
			_currentVehicle.name = vehicleName;
			_currentVehicle.transform.localScale = Vector3.one;
			_currentVehicle.transform.localPosition = Vector3.zero;
			_currentVehicle.transform.localRotation = Quaternion.identity;
		}

		_currentVehicle.SetActive(true);
	}

	private void HandleOnOnAdShown(object sender, AdSuccessMessage adSuccessMessage)
	{
		// AdvertManager is shared, so ad results for another sender are ignored, and so are
		// skipped ads.
		if ((VehicleSelect)sender != this || adSuccessMessage.WasAdSkipped)
			return;

		_vehicles[_index].Locked = false;

		if (_onVehicleSelected != null)
		{
			// Listeners are told again so they can react to the vehicle now being unlocked.
			_onVehicleSelected(_vehicles[_index]);
		}
	}

	private void HandleOnOnAdFailed(object sender, AdErroMessage adErroMessage)
	{
		// A failed ad leaves the vehicle locked and changes nothing.
		if ((VehicleSelect)sender != this)
			return;
	}
}
