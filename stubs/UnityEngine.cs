// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, coroutines, time and
// the frame loop. Unity does not run on this machine; this plain replacement is written from the
// game's callers so that its scripts run. The host (the start, a test) drives it through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public class Object
	{
		private string _name;

		internal bool _destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// A destroyed object compares equal to null, as in Unity.
		/// </summary>
		public static bool operator ==(Object left, Object right)
		{
			if (IsNull(left) || IsNull(right))
				return IsNull(left) && IsNull(right);

			return ReferenceEquals(left, right);
		}

		public static bool operator !=(Object left, Object right)
		{
			return !(left == right);
		}

		public static implicit operator bool(Object value)
		{
			return !IsNull(value);
		}

		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : other == null && IsNull(this);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name;
		}

		internal static bool IsNull(Object value)
		{
			return ReferenceEquals(value, null) || value._destroyed;
		}

		/// <summary>
		/// Copies a GameObject with its children and components; references inside the copy point at
		/// the copy, and the active state is kept.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			if (!(original is GameObject))
				throw new NotSupportedException("Only GameObjects can be instantiated here.");

			GameObject copy = null;
			EngineHost.Build(() => copy = EngineHost.Clone((GameObject)(Object)original));
			return (T)(Object)copy;
		}

		public static void Destroy(Object obj)
		{
			EngineHost.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (gameObject != null)
				gameObject.transform.root.gameObject._keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return EngineHost.FindAll<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return EngineHost.FindAll<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();

		internal bool _activeSelf = true;

		internal bool _keep;

		private readonly Transform _transform;

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		private GameObject(string name, bool inScene)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);

			if (inScene)
				EngineHost.Register(this);
			else
				_activeSelf = false;
		}

		public int layer { get; set; }

		public Transform transform
		{
			get { return _transform; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return !_destroyed && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// A blank, inactive object outside every scene: missing art given by name.
		/// </summary>
		internal static GameObject CreatePlaceholder(string name)
		{
			return new GameObject(name, false);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component._gameObject = this;
			_components.Add(component);
			EngineHost.Added(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return _components.Where(c => !c._destroyed).OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;

			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (wasActive != activeInHierarchy)
				EngineHost.ActivationChanged(this, !wasActive);
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject.transform; }
		}

		public override string name
		{
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;

				_enabled = value;
				EngineHost.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;

		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineHost.StopCoroutine(routine);
		}
	}

	public class ScriptableObject : Object
	{
	}

	public sealed class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> _children = new List<Transform>();

		private Transform _parent;

		private Vector3 _localPosition;

		private Quaternion _localRotation = Quaternion.identity;

		private Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		/// <summary>
		/// Setting the parent keeps the world pose.
		/// </summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				SetParentRaw(value);
				position = worldPosition;
				rotation = worldRotation;
				_localScale = value == null ? worldScale : Divide(worldScale, value.lossyScale);
			}
		}

		public Transform root
		{
			get { return _parent == null ? this : _parent.root; }
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, _localPosition); }
			set { _localPosition = _parent == null ? value : Divide(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.lossyScale); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		/// <summary>
		/// Moves in the transform's own axes.
		/// </summary>
		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		public void LookAt(Transform target)
		{
			rotation = Quaternion.LookRotation(target.position - position);
		}

		public bool IsChildOf(Transform other)
		{
			return this == other || (_parent != null && _parent.IsChildOf(other));
		}

		public IEnumerator GetEnumerator()
		{
			return _children.ToList().GetEnumerator();
		}

		internal void SetParentRaw(Transform value)
		{
			if (_parent != null)
				_parent._children.Remove(this);

			_parent = value;
			if (_parent != null)
				_parent._children.Add(this);
		}

		private static Vector3 Divide(Vector3 value, Vector3 by)
		{
			return new Vector3(by.x == 0 ? 0 : value.x / by.x, by.y == 0 ? 0 : value.y / by.y, by.z == 0 ? 0 : value.z / by.z);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;

		internal IEnumerator _routine;

		internal object _waitingFor;

		internal float _resumeAt;

		internal int _yieldPhase;

		internal bool _done;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		private static float _timeScale = 1f;

		/// <summary>
		/// The frame's length, scaled by timeScale.
		/// </summary>
		public static float deltaTime { get; internal set; }

		public static float time { get; internal set; }

		public static float realtimeSinceStartup { get; internal set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value; }
		}
	}

	/// <summary>
	/// The host's side of the engine: scenes in build order, the frame loop, and a reset for tests.
	/// </summary>
	public static class EngineHost
	{
		private const BindingFlags DeclaredMembers = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<Object> _pendingDestroy = new List<Object>();
		private static readonly List<MonoBehaviour> _pendingAwake = new List<MonoBehaviour>();
		private static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
		private static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> _messages = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
		private static readonly List<Exception> _loggedExceptions = new List<Exception>();
		internal static readonly List<Collider> _colliders = new List<Collider>();

		private static int _buildDepth;
		private static bool _inFrame;
		private static int _phase;
		private static int _pendingLoad = -1;
		private static AsyncOperation _pendingOperation;

		/// <summary>
		/// Raised with the scene's name once a loaded scene is built and awake.
		/// </summary>
		public static event Action<string> SceneLoaded;

		/// <summary>
		/// Exceptions thrown by the game's messages and coroutines; Unity logs them and goes on.
		/// </summary>
		public static List<Exception> LoggedExceptions
		{
			get { return _loggedExceptions; }
		}

		public static void RegisterScene(string name, Action build)
		{
			_scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>
		/// One frame of the given length: Start, FixedUpdate, Update, coroutines, LateUpdate, end of
		/// frame, then pending destroys and scene loads.
		/// </summary>
		public static void Step(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += seconds;
			_inFrame = true;

			NextPhase();
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
			{
				if (Runs(behaviour) && !behaviour._started)
				{
					behaviour._started = true;
					Send(behaviour, "Start");
				}
			}

			if (Time.timeScale > 0)
			{
				Broadcast("FixedUpdate");
				Resume(c => c._waitingFor is WaitForFixedUpdate);
			}

			Broadcast("Update");
			Resume(IsReadyAfterUpdate);
			Broadcast("LateUpdate");
			Resume(c => c._waitingFor is WaitForEndOfFrame);

			_inFrame = false;
			foreach (Object target in _pendingDestroy.ToArray())
				DestroyNow(target);
			_pendingDestroy.Clear();

			if (_pendingLoad >= 0)
				LoadPending();

			Input.EndFrame();
		}

		/// <summary>
		/// Destroys every object and forgets the scenes, time, keys, loaded assets and ad results.
		/// </summary>
		public static void Reset()
		{
			for (int i = 0; i < 3 && _objects.Count > 0; i++)
			{
				foreach (GameObject gameObject in _objects.Where(o => o.transform.parent == null).ToArray())
					DestroyNow(gameObject);
			}

			_objects.Clear();
			_behaviours.Clear();
			_colliders.Clear();
			_coroutines.Clear();
			_pendingDestroy.Clear();
			_pendingAwake.Clear();
			_scenes.Clear();
			_loggedExceptions.Clear();
			SceneLoaded = null;
			_pendingLoad = -1;
			Time.time = 0;
			Time.deltaTime = 0;
			Time.realtimeSinceStartup = 0;
			Time.timeScale = 1;
			Application.loadedLevel = 0;
			Application.loadedLevelName = string.Empty;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Input.Reset();
			Resources.Reset();
			Advertisements.Advertisement.Reset();
			AdmobAd.Reset();
		}

		/// <summary>
		/// Ends the game as Unity's player does on quitting: every object is destroyed and the
		/// PlayerPrefs are saved.
		/// </summary>
		public static void Quit()
		{
			foreach (GameObject gameObject in _objects.Where(o => o.transform.parent == null).ToArray())
				DestroyNow(gameObject);

			PlayerPrefs.Save();
		}

		internal static int SceneIndex(string name)
		{
			return _scenes.FindIndex(scene => scene.Key == name);
		}

		internal static AsyncOperation RequestLoad(int index)
		{
			if (index < 0 || index >= _scenes.Count)
			{
				Debug.LogError("Scene " + index + " couldn't be loaded: it is not registered.");
				return null;
			}

			_pendingLoad = index;
			_pendingOperation = new AsyncOperation();
			AsyncOperation operation = _pendingOperation;
			if (!_inFrame)
				LoadPending();

			return operation;
		}

		private static void LoadPending()
		{
			int index = _pendingLoad;
			AsyncOperation operation = _pendingOperation;
			_pendingLoad = -1;

			foreach (GameObject gameObject in _objects.Where(o => o.transform.parent == null && !o._keep).ToArray())
				DestroyNow(gameObject);

			Application.loadedLevel = index;
			Application.loadedLevelName = _scenes[index].Key;
			Build(_scenes[index].Value);
			operation.isDone = true;
			if (SceneLoaded != null)
				SceneLoaded(Application.loadedLevelName);
		}

		/// <summary>
		/// Runs code that builds objects as a scene load does: Awake and OnEnable wait until the whole
		/// build is done and its fields are set.
		/// </summary>
		public static void Build(Action build)
		{
			_buildDepth++;
			try
			{
				build();
			}
			finally
			{
				_buildDepth--;
			}

			if (_buildDepth > 0)
				return;

			MonoBehaviour[] pending = _pendingAwake.ToArray();
			_pendingAwake.Clear();
			foreach (MonoBehaviour behaviour in pending)
			{
				if (!behaviour._awoken && !behaviour._destroyed && behaviour.gameObject.activeInHierarchy)
					Awaken(behaviour);
			}
		}

		internal static void Register(GameObject gameObject)
		{
			_objects.Add(gameObject);
		}

		internal static IEnumerable<T> FindAll<T>() where T : Object
		{
			return _objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o._components.Where(c => !c._destroyed).OfType<T>());
		}

		internal static void Added(Component component)
		{
			CreateSerializableFields(component);

			if (component is Collider)
				_colliders.Add((Collider)component);

			var behaviour = component as MonoBehaviour;
			if (behaviour == null)
				return;

			_behaviours.Add(behaviour);
			if (_buildDepth > 0)
				_pendingAwake.Add(behaviour);
			else if (behaviour.gameObject.activeInHierarchy)
				Awaken(behaviour);
		}

		internal static void ActivationChanged(GameObject gameObject, bool nowActive)
		{
			foreach (Component component in gameObject._components.ToArray())
			{
				var behaviour = component as MonoBehaviour;
				if (behaviour == null || behaviour._destroyed)
					continue;

				if (nowActive && !behaviour._awoken)
				{
					if (_buildDepth == 0)
						Awaken(behaviour);
					else
						_pendingAwake.Add(behaviour);
				}
				else if (behaviour._awoken && behaviour.enabled)
				{
					if (!nowActive)
						StopCoroutines(behaviour);

					Send(behaviour, nowActive ? "OnEnable" : "OnDisable");
				}
			}

			foreach (Transform child in gameObject.transform._children.ToArray())
			{
				if (child.gameObject._activeSelf)
					ActivationChanged(child.gameObject, nowActive);
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			var monoBehaviour = behaviour as MonoBehaviour;
			if (monoBehaviour != null && monoBehaviour._awoken && monoBehaviour.gameObject.activeInHierarchy)
				Send(monoBehaviour, monoBehaviour.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void Destroy(Object target)
		{
			if (Object.IsNull(target))
				return;

			if (_inFrame)
				_pendingDestroy.Add(target);
			else
				DestroyNow(target);
		}

		private static void DestroyNow(Object target)
		{
			if (target._destroyed)
				return;

			var gameObject = target as GameObject;
			var component = target as Component;
			if (gameObject != null)
			{
				bool active = gameObject.activeInHierarchy;
				foreach (Transform child in gameObject.transform._children.ToArray())
					DestroyNow(child.gameObject);

				foreach (Component part in gameObject._components.ToArray())
					DestroyComponent(part, active);

				gameObject._destroyed = true;
				gameObject.transform.SetParentRaw(null);
				_objects.Remove(gameObject);
			}
			else if (component is Transform)
			{
				DestroyNow(component.gameObject);
			}
			else if (component != null)
			{
				DestroyComponent(component, component.gameObject.activeInHierarchy);
				component.gameObject._components.Remove(component);
			}
			else
			{
				target._destroyed = true;
			}
		}

		private static void DestroyComponent(Component component, bool active)
		{
			var behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				if (behaviour._awoken && active && behaviour.enabled)
					Send(behaviour, "OnDisable");

				if (behaviour._awoken)
					Send(behaviour, "OnDestroy");

				StopCoroutines(behaviour);
				_behaviours.Remove(behaviour);
			}

			if (component is Collider)
				_colliders.Remove((Collider)component);

			component._destroyed = true;
		}

		internal static GameObject Clone(GameObject original)
		{
			var copies = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(original, null, copies);
			copy.name = original.name + "(Clone)";

			foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
			{
				for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
				{
					if (type == typeof(MonoBehaviour))
						continue;

					foreach (FieldInfo field in type.GetFields(DeclaredMembers))
						field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
				}

				Added((Component)pair.Value);
			}

			return copy;
		}

		private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> copies)
		{
			var copy = new GameObject(original.name);
			copy.layer = original.layer;
			copy._activeSelf = original._activeSelf;
			copy.transform.SetParentRaw(parent);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			copies[original] = copy;
			copies[original.transform] = copy.transform;

			foreach (Component component in original._components.Where(c => !(c is Transform) && !c._destroyed))
			{
				var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
				componentCopy._gameObject = copy;
				copy._components.Add(componentCopy);
				copies[component] = componentCopy;
			}

			foreach (Transform child in original.transform._children)
				CloneTree(child.gameObject, copy.transform, copies);

			return copy;
		}

		private static object Remap(object value, Dictionary<Object, Object> copies)
		{
			Object copy;
			if (value is Object && copies.TryGetValue((Object)value, out copy))
				return copy;

			var array = value as Object[];
			if (array == null)
				return value;

			var remapped = (Object[])array.Clone();
			for (int i = 0; i < remapped.Length; i++)
				remapped[i] = (Object)Remap(remapped[i], copies);

			return remapped;
		}

		/// <summary>
		/// As Unity's serializer does, a null serialized field of a plain serializable class gets a new
		/// instance.
		/// </summary>
		private static void CreateSerializableFields(Component component)
		{
			for (Type type = component.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(DeclaredMembers))
				{
					Type fieldType = field.FieldType;
					bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
					if (!serialized || (field.Attributes & FieldAttributes.NotSerialized) != 0 || field.GetValue(component) != null)
						continue;

					if (!fieldType.IsClass || fieldType.IsAbstract || fieldType.IsArray || fieldType == typeof(string) ||
						typeof(Object).IsAssignableFrom(fieldType) || typeof(Delegate).IsAssignableFrom(fieldType) ||
						!fieldType.IsDefined(typeof(SerializableAttribute), false) || fieldType.GetConstructor(Type.EmptyTypes) == null)
						continue;

					field.SetValue(component, Activator.CreateInstance(fieldType));
				}
			}
		}

		private static void Awaken(MonoBehaviour behaviour)
		{
			behaviour._awoken = true;
			Send(behaviour, "Awake");
			if (!behaviour._destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
				Send(behaviour, "OnEnable");
		}

		private static bool Runs(MonoBehaviour behaviour)
		{
			return !behaviour._destroyed && behaviour._awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		private static void Broadcast(string message)
		{
			NextPhase();
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
			{
				if (Runs(behaviour) && behaviour._started)
					Send(behaviour, message);
			}
		}

		/// <summary>
		/// Sends a message to one component: the method of that name on its class or a base class, at
		/// any access level.
		/// </summary>
		internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
		{
			int count = argument == null ? 0 : 1;
			Tuple<Type, string, int> key = Tuple.Create(behaviour.GetType(), message, count);
			MethodInfo method;
			if (!_messages.TryGetValue(key, out method))
			{
				for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
					method = type.GetMethods(DeclaredMembers).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == count);

				_messages[key] = method;
			}

			if (method == null)
				return;

			try
			{
				method.Invoke(behaviour, count == 0 ? null : new[] { argument });
			}
			catch (TargetInvocationException exception)
			{
				Log(exception.InnerException);
			}
		}

		internal static void Log(Exception exception)
		{
			_loggedExceptions.Add(exception);
			Console.Error.WriteLine(exception);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive.");
				return null;
			}

			var coroutine = new Coroutine { _owner = owner, _routine = routine };
			_coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void StopCoroutine(Coroutine coroutine)
		{
			if (coroutine == null)
				return;

			coroutine._done = true;
			_coroutines.Remove(coroutine);
		}

		private static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in _coroutines.Where(c => c._owner == owner).ToArray())
				StopCoroutine(coroutine);
		}

		private static void Advance(Coroutine coroutine)
		{
			bool running;
			try
			{
				running = coroutine._routine.MoveNext();
			}
			catch (Exception exception)
			{
				Log(exception);
				running = false;
			}

			if (!running || coroutine._done)
			{
				StopCoroutine(coroutine);
				return;
			}

			coroutine._waitingFor = coroutine._routine.Current;
			coroutine._yieldPhase = _phase;
			var wait = coroutine._waitingFor as WaitForSeconds;
			if (wait != null)
				coroutine._resumeAt = Time.time + wait._seconds;
		}

		private static bool IsReadyAfterUpdate(Coroutine coroutine)
		{
			object waitingFor = coroutine._waitingFor;
			if (waitingFor is WaitForFixedUpdate || waitingFor is WaitForEndOfFrame)
				return false;

			if (waitingFor is Coroutine)
				return ((Coroutine)waitingFor)._done;

			if (waitingFor is AsyncOperation)
				return ((AsyncOperation)waitingFor).isDone;

			if (waitingFor is WaitForSeconds)
				return Time.time >= coroutine._resumeAt;

			return true;
		}

		/// <summary>
		/// Resumes the coroutines that yielded before this phase began and whose wait is over.
		/// </summary>
		private static void Resume(Func<Coroutine, bool> isReady)
		{
			NextPhase();
			foreach (Coroutine coroutine in _coroutines.ToArray())
			{
				if (coroutine._done || coroutine._yieldPhase >= _phase || !isReady(coroutine))
					continue;

				if (coroutine._owner._destroyed || !coroutine._owner.gameObject.activeInHierarchy)
					StopCoroutine(coroutine);
				else
					Advance(coroutine);
			}
		}

		private static void NextPhase()
		{
			_phase++;
		}
	}
}
