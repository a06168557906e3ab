/*
 * Runs a screen's enter and exit transitions and keeps IsActive and IsTransitioning consistent
 * around them. Show and Hide fire the begin event and start ShowCoroutine or HideCoroutine through
 * Run.Coroutine, with the matching finish method as callback. Both ignore calls while a transition
 * runs. IsActive turns false when hiding starts but true only when showing ends, so Hide does
 * nothing until an entry has finished. Overrides of the transition methods should call the base
 * versions to keep these flags right.
 */
using System.Collections;
using FullInspector;
using FullSerializer;
using RuntimeUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public abstract class BaseScreen : BaseBehavior
{
	[SerializeField] protected Animator _animator;

	[SerializeField] protected GameObject _firstSelected;

	[SerializeField] private UnityEvent _onBeginTransitionIn;

	[SerializeField] private UnityEvent _onFinishTransitionIn;

	[SerializeField] private UnityEvent _onBeginTransitionOut;

	[SerializeField] private UnityEvent _onFinishTransitionOut;

	[fsIgnore]
	public UnityEvent OnBeginTransitionIn
	{
		get { return _onBeginTransitionIn; }
	}

	[fsIgnore]
	public UnityEvent OnFinishTransitionIn
	{
		get { return _onFinishTransitionIn; }
	}

	[fsIgnore]
	public UnityEvent OnBeginTransitionOut
	{
		get { return _onBeginTransitionOut; }
	}

	[fsIgnore]
	public UnityEvent OnFinishTransitionOut
	{
		get { return _onFinishTransitionOut; }
	}

	[fsIgnore]
	public bool IsActive { get; protected set; }

	[fsIgnore]
	public bool IsTransitioning { get; protected set; }

	public void Show()
	{
		if (IsActive || IsTransitioning)
			return;

		BeginTransitionIn();

		Run.Coroutine(ShowCoroutine(), FinishTransitionIn);
	}

	public void Hide()
	{
		if (!IsActive || IsTransitioning)
			return;

		BeginTransitionOut();

		Run.Coroutine(HideCoroutine(), FinishTransitionOut);
	}

	protected virtual IEnumerator ShowCoroutine()
	{
		// Without an Animator the screen only toggles its GameObject; with one it plays "Enter"
		// and waits for that state's length.
		if (_animator == null)
		{
			gameObject.SetActive(true);
			yield break;
		}

		_animator.enabled = true;
		_animator.Play("Enter");

		// Play takes effect at the animator's next update, so the state info is read at frame end
		// to get the Enter length rather than the previous state's.
		yield return new WaitForEndOfFrame();

		float animationLength = _animator.GetCurrentAnimatorStateInfo(0).length;

		yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(animationLength));
	}

	protected virtual IEnumerator HideCoroutine()
	{
		if (_animator == null)
		{
			gameObject.SetActive(false);
			yield break;
		}

		_animator.enabled = true;
		_animator.Play("Exit");

		yield return new WaitForEndOfFrame();

		float animationLength = _animator.GetCurrentAnimatorStateInfo(0).length;

		yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(animationLength));
	}

	protected virtual void BeginTransitionIn()
	{
		IsTransitioning = true;
		_onBeginTransitionIn.Invoke();
	}

	protected virtual void FinishTransitionIn()
	{
		IsActive = true;
		IsTransitioning = false;
		_onFinishTransitionIn.Invoke();

		// Gives keyboard or controller navigation a starting point once the screen is fully shown.
		if (_firstSelected != null)
			EventSystem.current.SetSelectedGameObject(_firstSelected);
	}

	protected virtual void BeginTransitionOut()
	{
		IsActive = false;
		IsTransitioning = true;
		_onBeginTransitionOut.Invoke();
	}

	protected virtual void FinishTransitionOut()
	{
		IsTransitioning = false;
		_onFinishTransitionOut.Invoke();
	}
}
