/// <summary>
/// Stored in PlayerPrefs by name; None is the default.
/// </summary>
public enum ControlType
{
	None,
	Keyboard,
	Touch,
	Gyroscope
}
