// Stand-in for the Unity engine's services: Application and scene loading, PlayerPrefs, Resources,
// Input, and the plain components Animator, AudioSource, Camera, Rigidbody and Sprite. Written from
// the game's callers; the host sets the platform, presses keys and gives animation clip lengths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FullSerializer;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		LinuxPlayer,
		Android,
		IPhonePlayer
	}

	public static class Application
	{
		private static RuntimePlatform _platform = RuntimePlatform.LinuxPlayer;

		/// <summary>
		/// Desktop unless the host sets another platform.
		/// </summary>
		public static RuntimePlatform platform
		{
			get { return _platform; }
			set { _platform = value; }
		}

		public static bool isMobilePlatform
		{
			get { return _platform == RuntimePlatform.Android || _platform == RuntimePlatform.IPhonePlayer; }
		}

		public static int loadedLevel { get; internal set; }

		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(int index)
		{
			EngineHost.RequestLoad(index);
		}

		public static void LoadLevel(string name)
		{
			EngineHost.RequestLoad(EngineHost.SceneIndex(name));
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return EngineHost.RequestLoad(index);
		}
	}

	/// <summary>
	/// Kept in a JSON file so that progress survives a restart; the host may point it at another file.
	/// </summary>
	public static class PlayerPrefs
	{
		private static string _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity-stand-in", "PlayerPrefs.json");
		private static Store _store;

		public static string FilePath
		{
			get { return _filePath; }
			set
			{
				_filePath = value;
				_store = null;
			}
		}

		private static Store Values
		{
			get
			{
				if (_store == null)
					_store = File.Exists(_filePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(_filePath)) : new Store();

				return _store;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Values.Ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float value;
			return Values.Floats.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Values.Strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			DeleteKey(key);
			Values.Ints[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			DeleteKey(key);
			Values.Floats[key] = value;
		}

		public static void SetString(string key, string value)
		{
			DeleteKey(key);
			Values.Strings[key] = value;
		}

		public static bool HasKey(string key)
		{
			return Values.Ints.ContainsKey(key) || Values.Floats.ContainsKey(key) || Values.Strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Ints.Remove(key);
			Values.Floats.Remove(key);
			Values.Strings.Remove(key);
		}

		public static void DeleteAll()
		{
			_store = new Store();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath)));
			File.WriteAllText(_filePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}

		private sealed class Store
		{
			public Dictionary<string, int> Ints = new Dictionary<string, int>();
			public Dictionary<string, float> Floats = new Dictionary<string, float>();
			public Dictionary<string, string> Strings = new Dictionary<string, string>();
		}
	}

	/// <summary>
	/// Reads Resources/&lt;path&gt;.json beside the running program, filling the fields as Unity and
	/// FullInspector would. Each asset is read once.
	/// </summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.Auto,
			SerializationBinder = new TypeBinder(),
			ContractResolver = new AssetContractResolver(),
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			MissingMemberHandling = MissingMemberHandling.Error,
			Converters = { new PlaceholderConverter() }
		};

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		public static Object Load(string path)
		{
			Object asset;
			if (_loaded.TryGetValue(path, out asset))
				return asset;

			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file))
				return null;

			asset = JsonConvert.DeserializeObject<Object>(File.ReadAllText(file), _settings);
			asset.name = Path.GetFileName(path);
			_loaded[path] = asset;
			return asset;
		}

		internal static void Reset()
		{
			_loaded.Clear();
		}

		private sealed class TypeBinder : ISerializationBinder
		{
			public Type BindToType(string assemblyName, string typeName)
			{
				Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
				if (type == null)
					throw new JsonSerializationException("Unknown asset type " + typeName);

				return type;
			}

			public void BindToName(Type serializedType, out string assemblyName, out string typeName)
			{
				assemblyName = null;
				typeName = serializedType.FullName;
			}
		}

		/// <summary>
		/// Serialized and public fields, and public settable properties not marked [fsIgnore].
		/// </summary>
		private sealed class AssetContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type type = objectType; type != null && type != typeof(object) && type != typeof(Object); type = type.BaseType)
				{
					foreach (MemberInfo member in type.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						var field = member as FieldInfo;
						var property = member as PropertyInfo;
						if (field != null && (field.Attributes & FieldAttributes.NotSerialized) == 0 && (field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
							members.Add(field);
						else if (property != null && property.SetMethod != null && property.SetMethod.IsPublic && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(fsIgnoreAttribute), true))
							members.Add(property);
					}
				}

				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		/// <summary>
		/// A GameObject or Sprite given by name is missing art: a blank placeholder of that name.
		/// </summary>
		private sealed class PlaceholderConverter : JsonConverter
		{
			public override bool CanWrite
			{
				get { return false; }
			}

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(GameObject) || objectType == typeof(Sprite);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
					return null;

				var name = (string)reader.Value;
				if (objectType == typeof(GameObject))
					return GameObject.CreatePlaceholder(name);

				return new Sprite { name = name };
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}

	public enum KeyCode
	{
		None,
		Escape,
		P,
		R,
		DownArrow,
		RightArrow,
		LeftArrow
	}

	/// <summary>
	/// The keyboard and accelerometer; the host presses and releases keys and sets the acceleration.
	/// </summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _pressedThisFrame = new HashSet<KeyCode>();

		/// <summary>
		/// Settable here so the host can set it; in Unity Input.acceleration is read-only.
		/// </summary>
		public static Vector3 acceleration { get; set; }

		public static bool GetKey(KeyCode key)
		{
			return _held.Contains(key);
		}

		/// <summary>
		/// True only during the frame in which the key went down.
		/// </summary>
		public static bool GetKeyDown(KeyCode key)
		{
			return _pressedThisFrame.Contains(key);
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (!pressed)
				_held.Remove(key);
			else if (_held.Add(key))
				_pressedThisFrame.Add(key);
		}

		internal static void EndFrame()
		{
			_pressedThisFrame.Clear();
		}

		internal static void Reset()
		{
			_held.Clear();
			_pressedThisFrame.Clear();
			acceleration = Vector3.zero;
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly float _length;

		internal AnimatorStateInfo(float length)
		{
			_length = length;
		}

		public float length
		{
			get { return _length; }
		}
	}

	/// <summary>
	/// Plays no animation: a state's length is the clip length the host gives, 0 without one, and
	/// triggers are kept in a list the host can read.
	/// </summary>
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, float> _clipLengths = new Dictionary<string, float>();
		private readonly List<string> _triggers = new List<string>();
		private string _state;

		public Dictionary<string, float> ClipLengths
		{
			get { return _clipLengths; }
		}

		public List<string> Triggers
		{
			get { return _triggers; }
		}

		public void Play(string stateName)
		{
			_state = stateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// layerIndex is ignored and there is one state for all layers, whereas Unity keeps a
			// current state per layer.
			float length;
			return new AnimatorStateInfo(_state != null && _clipLengths.TryGetValue(_state, out length) ? length : 0f);
		}

		public void SetTrigger(string name)
		{
			_triggers.Add(name);
		}
	}

	public class AudioSource : Behaviour
	{
		private float _pitch = 1f;
		private float _volume = 1f;

		public float pitch
		{
			get { return _pitch; }
			set { _pitch = value; }
		}

		public float volume
		{
			get { return _volume; }
			set { _volume = value; }
		}
	}

	public class Camera : Behaviour
	{
		private float _fieldOfView = 60f;

		public float fieldOfView
		{
			get { return _fieldOfView; }
			set { _fieldOfView = value; }
		}
	}

	public class Rigidbody : Component
	{
		private bool _useGravity = true;

		public bool useGravity
		{
			get { return _useGravity; }
			set { _useGravity = value; }
		}
	}

	public class Sprite : Object
	{
	}
}
