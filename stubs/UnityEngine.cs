// Stand-in for the Unity engine, which can't run here: what the game calls, and Scene, the host's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		/// <summary>
		/// Unlike Unity, the copy is always active even from an inactive prefab, keeps the source
		/// name without "(Clone)", ignores the rotation and gets shallow MemberwiseClone copies of
		/// the components.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var source = original as GameObject;
			var copy = new GameObject(source.name);
			copy.transform.position = position;
			foreach (var component in source.components) copy.Add(component.Clone());
			return copy as T;
		}

		/// <summary>
		/// Unity defers destruction to the end of the frame, but this stub removes the object from
		/// the scene at once.
		/// </summary>
		public static void Destroy(Object obj) { Scene.Objects.Remove(obj as GameObject); }
	}

	public class GameObject : Object {
		public string name;
		public Transform transform = new Transform();
		public bool activeSelf = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			Scene.Objects.Add(this);
		}

		public void SetActive(bool value) { activeSelf = value; }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component, new() { return Add(new T()); }

		internal T Add<T>(T component) where T : Component
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		internal Component Clone() { return (Component)MemberwiseClone(); }
	}

	public class MonoBehaviour : Component {
		internal bool started;
	}

	public class Transform {
		public Vector3 position;
		public Vector3 eulerAngles;

		public void Rotate(Vector3 angles)
		{
			eulerAngles.x += angles.x;
			eulerAngles.y += angles.y;
			eulerAngles.z += angles.z;
		}
	}

	public class Rigidbody : Component {
		public bool isKinematic;
		internal float speed;
	}

	public class TextMesh : Component {
		public string text;
	}

	public class AudioSource : Component {
		public float volume = 1;
	}

	public class Camera : Component {
		public static Camera main;

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var c = transform.position;
			// No projection here: unlike Unity, a fixed 10-unit square centred on the camera maps
			// to 0..1, and z is always 0 instead of the depth.
			return new Vector3((p.x - c.x) / 10 + 0.5f, (p.y - c.y) / 10 + 0.5f, 0);
		}
	}

	public class Material { }

	public struct Color {
		public float r, g, b;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Quaternion {
		public static Quaternion identity;
	}

	public static class RenderSettings {
		public static Material skybox;
		public static Color fogColor;
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static int seed { set { random = new System.Random(value); } }
		public static int Range(int min, int max) { return random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class PlayerPrefs {
		static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { ints[key] = value; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Time {
		public static float time, deltaTime = 1f / 60;
	}

	public enum KeyCode { None, Escape }

	public static class Input {
		public static Vector3 mousePosition;
		internal static bool tap;
		internal static KeyCode key;
		/// <summary>
		/// The button number is ignored, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return tap; }
		public static bool GetKeyDown(KeyCode k) { return key == k; }
	}

	public static class Application {
		public static void Quit() { Scene.HasQuit = true; }
	}

	public static class Screen {
		/// <summary>
		/// Fixed values, where Unity reports the actual screen.
		/// </summary>
		public const int width = 1080, height = 1920;
	}

	public static class Mathf {
		public static float Sin(float f) { return (float)Math.Sin(f); }

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}
	}

	public static class Scene {
		public static List<GameObject> Objects = new List<GameObject>();
		public static bool HasQuit;

		public static void Clear()
		{
			Objects.Clear();
			Time.time = 0;
			HasQuit = false;
		}

		public static void Tap(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0);
			Input.tap = true;
		}

		public static void Press(KeyCode key) { Input.key = key; }

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			foreach (var behaviour in Objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					Call(behaviour, "Start");
				}
				Call(behaviour, "Update");
			}
			var blocks = Objects.Where(o => o.activeSelf && o.GetComponent<Rigidbody>() != null).ToList();
			foreach (var body in blocks.Select(o => o.GetComponent<Rigidbody>()).Where(r => !r.isKinematic))
			{
				var p = body.transform.position;
				var y = p.y + (body.speed -= 9.81f * Time.deltaTime) * Time.deltaTime;
				foreach (var other in blocks)
				{
					var top = other.transform.position.y + 1;
					if (other != body.gameObject && Math.Abs(other.transform.position.x - p.x) < 1 && top <= p.y && top > y)
					{
						y = top;
						body.speed = 0;
					}
				}
				body.transform.position.y = y;
			}
			Input.tap = false;
			Input.key = KeyCode.None;
		}

		static void Call(object behaviour, string method)
		{
			var m = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(behaviour, null);
		}
	}
}

namespace UnityEngine.Events {
	public class UnityEvent { }
}

// Stand-in for the Google Analytics plugin: it logs the screen.
public class GoogleAnalytics {
	public static GoogleAnalytics instance = new GoogleAnalytics();
	public void LogScreen(string screen) { UnityEngine.Debug.Log("screen: " + screen); }
}
