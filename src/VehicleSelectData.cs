/*
 * Asset listing the vehicles offered for selection, in their serialized order.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;
using FullSerializer;

[System.Serializable]
public class VehicleSelectData : BaseScriptableObject
{
	[fsIgnore]
	public List<VehicleData> Vehicles { get { return _vehicles; } }

	[SerializeField]
	private List<VehicleData> _vehicles;
}
