/*
 * Makes an object bob around its starting local position by sampling Perlin noise along a diagonal
 * path that advances each physics step.
 */
using UnityEngine;

public class HoverEffect : MonoBehaviour
{
	[SerializeField]
	private float _horizontalAmplitude;
	
	[SerializeField]
	private float _verticalAmplitude;

	private float _horizontalNoise;
	private float _verticalNoise;
	private Vector3 _originalLocalPosition;

    void Start()
	{
		_originalLocalPosition = transform.localPosition;

		// Random start points give each instance its own motion pattern.
		_horizontalNoise = Random.Range(0f, 1f);
		_verticalNoise = Random.Range(0f, 1f);
    }

    void FixedUpdate()
    {
		// PerlinNoise returns roughly 0 to 1, so the object moves between its start and about
		// start plus amplitude.
		float horizontalOffset = Mathf.PerlinNoise(_horizontalNoise, _verticalNoise) * _horizontalAmplitude;
        // Adding 40 to both coordinates samples a distant noise region, so vertical motion does
        // not copy horizontal.
        float verticalOffset = Mathf.PerlinNoise(_horizontalNoise + 40, _verticalNoise + 40) * _verticalAmplitude;
		
		Vector3 position = transform.localPosition;
		position.x = _originalLocalPosition.x + horizontalOffset;
		
		position.y = _originalLocalPosition.y + verticalOffset;
		transform.localPosition = position;
		
		_horizontalNoise += 0.01f;
		_verticalNoise += 0.01f;
    }
}
