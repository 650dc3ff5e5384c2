// Stand-in for the Unity engine, not the engine itself: only the members that the scripts, the
// example and the tests call. The host (the example or a test) sends the messages Unity would send
// and fills Time and Input; there is no renderer, no collision detection and no scene loading.
// position and localPosition are kept apart: moving a parent does not move its children.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		bool destroyed;
		
		public static void Destroy(Object obj)
		{
			// Destruction is immediate: the object, its components and all children count as null
			// at once, unlike Unity, which destroys at the end of the frame.
			obj.destroyed = true;
			if(!(obj is GameObject go))
				return;
			foreach(Component c in go.components)
				c.destroyed = true;
			foreach(Transform child in go.transform.children)
				Destroy(child.gameObject);
		}
		
		static bool Dead(Object o)
		{
			return (object)o == null || o.destroyed;
		}
		
		public static bool operator ==(Object a, Object b)
		{
			return (Dead(a) && Dead(b)) || (object)a == (object)b;
		}
		
		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}
	}
	
	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public string name;
		public bool activeSelf = true;
		
		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}
		
		/// <summary>
		/// Adding a Transform here replaces the object's old one. Unity refuses a second Transform.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			if(c is Transform)
			{
				components.Remove(transform);
				transform = c as Transform;
			}
			components.Add(c);
			return c;
		}
		
		public void SetActive(bool value)
		{
			activeSelf = value;
		}
		
		/// <summary>
		/// A component without the method is skipped silently. Unity's SendMessage reports an error
		/// when no receiver is found.
		/// </summary>
		public void SendMessage(string methodName, params object[] args)
		{
			foreach(Component c in components.ToArray())
			{
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(m != null && c != null)
					m.Invoke(c, args);
			}
		}
	}
	
	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		
		public T GetComponent<T>() where T : class
		{
			foreach(Component c in gameObject.components)
			{
				if(c is T && c != null)
					return c as T;
			}
			return null;
		}
		
		/// <summary>
		/// Inactive children are searched too. Unity's GetComponentInChildren skips components on
		/// inactive GameObjects by default.
		/// </summary>
		public T GetComponentInChildren<T>() where T : class
		{
			T found = GetComponent<T>();
			foreach(Transform child in transform.children)
			{
				if(found == null)
					found = child.GetComponentInChildren<T>();
			}
			return found;
		}
		
		public T GetComponentInParent<T>() where T : class
		{
			T found = GetComponent<T>();
			if(found == null && transform.parent != null)
				found = transform.parent.GetComponentInParent<T>();
			return found;
		}
	}
	
	public class Behaviour : Component
	{
	}
	
	public class MonoBehaviour : Behaviour
	{
	}
	
	public enum Space
	{
		World
	}
	
	public class Transform : Component
	{
		public Vector3 position, localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Transform parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }
		public Vector3 right { get { return rotation * new Vector3(1f, 0f, 0f); } }
		
		public void SetParent(Transform newParent)
		{
			if(parent != null)
				parent.children.Remove(this);
			parent = newParent;
			if(parent != null)
				parent.children.Add(this);
		}
		
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
	}
	
	public struct Rect
	{
		public float width, height;
	}
	
	public class RectTransform : Transform
	{
		public Vector2 anchorMin, anchorMax, sizeDelta;
		
		public Rect rect
		{
			get
			{
				RectTransform p = parent as RectTransform;
				if(p == null)
					return new Rect { width = sizeDelta.x, height = sizeDelta.y };
				Rect r = p.rect;
				return new Rect { width = r.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, height = r.height * (anchorMax.y - anchorMin.y) + sizeDelta.y };
			}
		}
	}
	
	public struct Vector2
	{
		public float x, y;
		
		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}
	
	public struct Vector3
	{
		public float x, y, z;
		
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return a + -1f * b; }
		public static Vector3 operator *(float k, Vector3 v) { return new Vector3(k * v.x, k * v.y, k * v.z); }
		public static Vector3 operator *(Vector3 v, float k) { return k * v; }
		public static Vector3 operator /(Vector3 v, float k) { return (1f / k) * v; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		
		internal static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
	}
	
	public struct Quaternion
	{
		public float x, y, z, w;
		public static readonly Quaternion identity = new Quaternion { w = 1f };
		
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double half = angle * Math.PI / 360.0;
			Vector3 v = (float)Math.Sin(half) / (float)Math.Sqrt(Vector3.Dot(axis, axis)) * axis;
			return new Quaternion { x = v.x, y = v.y, z = v.z, w = (float)Math.Cos(half) };
		}
		
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion
			{
				x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z
			};
		}
		
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
	}
	
	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
	}
	
	public static class Random
	{
		static System.Random rng = new System.Random();
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return rng.Next(min, max); }
	}
	
	public static class Time
	{
		public static float deltaTime, timeScale = 1f;
	}
	
	public enum KeyCode
	{
		A,
		D,
		Space,
		LeftShift,
		Escape
	}
	
	/// <summary>
	/// The host fills keysDown and keysUp for one frame and clears them after it.
	/// </summary>
	public static class Input
	{
		public static Vector3 acceleration;
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
	}
	
	public enum ForceMode
	{
		VelocityChange
	}
	
	public class Rigidbody : Component
	{
		internal static List<Rigidbody> all = new List<Rigidbody>();
		public Vector3 velocity;
		public bool isKinematic;
		
		public Rigidbody()
		{
			all.Add(this);
		}
		
		public void AddForce(float x, float y, float z, ForceMode mode)
		{
			velocity += new Vector3(x, y, z);
		}
	}
	
	public static class Physics
	{
		/// <summary>
		/// Only non-kinematic bodies move, by velocity × step. Unlike Unity there is no gravity, no
		/// drag and no collision response.
		/// </summary>
		public static void Simulate(float step)
		{
			Rigidbody.all.RemoveAll(body => body == null);
			foreach(Rigidbody body in Rigidbody.all)
			{
				if(!body.isKinematic)
					body.transform.position += body.velocity * step;
			}
		}
	}
	
	public class Collider : Component
	{
	}
	
	public class Camera : Behaviour
	{
	}
	
	public class ParticleSystem : Component
	{
		public bool isPlaying;
		
		public void Play()
		{
			isPlaying = true;
		}
	}
	
	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue = 0) { return ints.GetValueOrDefault(key, defaultValue); }
		public static void SetInt(string key, int value) { ints[key] = value; }
		public static void DeleteAll() { ints.Clear(); }
	}
	
	public static class Application
	{
		public static string loadedLevelName;
		
		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
		}
	}
	
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}
}
