/*
 * Plays the Animator's Move trigger at random intervals. OnEnable schedules the first after
 * _initialDelayForMove, and MoveCoroutineDelegate, passed along with each Move coroutine,
 * schedules the next after a delay between the min and max. ShowLevelSelect halts the cycle and
 * HideLevelSelect restarts it.
 */
using UnityEngine;

public class RobotHelper : MonoBehaviour
{
	[SerializeField] private float _minDelayForMove;
	[SerializeField] private float _maxDelayForMove;
	[SerializeField] private float _initialDelayForMove;

	[SerializeField] private Animator _animator;

	private RuntimeUtils.Run _moveCoroutine;

	private void OnEnable()
	{
		_moveCoroutine = RuntimeUtils.Run.Coroutine(Move(_initialDelayForMove), MoveCoroutineDelegate);
	}

	private void OnDisable()
	{
		if (_moveCoroutine == null)
		{
			return;
		}

		_moveCoroutine.Stop();
		_moveCoroutine = null;
	}

	public void ShowLevelSelect()
	{
		_moveCoroutine.Stop();
		_animator.SetTrigger("ShowLevelSelect");
	}

	public void HideLevelSelect()
	{
		_animator.SetTrigger("HideLevelSelect");
		// Starts a new random-delay Move cycle directly, since ShowLevelSelect stopped the last
		// one.
		MoveCoroutineDelegate();
	}

	private System.Collections.IEnumerator Move(float delay)
	{
		yield return new WaitForSeconds(delay);
		_animator.SetTrigger("Move");
	}

	private void MoveCoroutineDelegate()
	{
		float delay = Random.Range(_minDelayForMove, _maxDelayForMove);
		_moveCoroutine = RuntimeUtils.Run.Coroutine(Move(delay), MoveCoroutineDelegate);
	}
}
