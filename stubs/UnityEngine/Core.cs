//stand-in for the Unity engine: objects, components, transforms and messages, with no rendering or physics
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public partial class Object
	{
		string _name = string.Empty;
		internal bool destroyed;
		internal static List<Object> pending = new List<Object>();

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : (object)a == (object)b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		//takes effect at the end of the frame
		public static void Destroy(Object o)
		{
			if (!Dead(o))
			{
				pending.Add(o);
			}
		}

		public static void DestroyImmediate(Object o)
		{
			if (Dead(o))
			{
				return;
			}
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (go != null)
			{
				foreach (Transform t in go.transform.children.ToArray())
				{
					DestroyImmediate(t.gameObject);
				}
				go.transform.SetParent(null, false);
				GameObject.all.Remove(go);
				foreach (Component gc in go.components)
				{
					gc.destroyed = true;
				}
			}
			else if (c != null)
			{
				c.gameObject.components.Remove(c);
			}
			o.destroyed = true;
		}

		internal static void Flush()
		{
			Object[] list = pending.ToArray();
			pending.Clear();
			foreach (Object o in list)
			{
				DestroyImmediate(o);
			}
		}

		//copies the object tree and the public fields of its components; references into the tree point at the copies
		public static Object Instantiate(Object original)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					// Only public fields are copied, and a List field is shared with the original,
					// whereas Unity also copies private SerializeField fields and gives the copy
					// its own list.
					foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					{
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
					}
				}
			}
			foreach (Object c in map.Values.ToArray())
			{
				Component comp = c as Component;
				if (comp != null && !(comp is Transform) && comp.gameObject.Live)
				{
					// Only Awake is sent; Unity would also send OnEnable to enabled behaviours.
					comp.Call("Awake", null);
				}
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.activeSelf = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (!(c is Transform))
				{
					map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
				}
			}
			foreach (Transform child in src.transform)
			{
				CopyTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Array arr = value as Array;
			if (arr != null)
			{
				arr = (Array)arr.Clone();
				for (int i = 0; i < arr.Length; i++)
				{
					arr.SetValue(Remap(arr.GetValue(i), map), i);
				}
				return arr;
			}
			Object o = value as Object;
			return o != null && map.ContainsKey(o) ? map[o] : value;
		}
	}

	public partial class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		//a prefab asset is not in the scene and runs no messages
		internal bool asset;
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = (Transform)Attach(new Transform());
		}

		internal bool Live
		{
			get { return activeSelf && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.Live); }
		}

		public bool activeInHierarchy { get { return Live; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type));
			if (Live)
			{
				c.Call("Awake", null);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		//finds the class by name, as Unity's AddComponent(string) does
		public Component AddComponent(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className) ?? a.GetType("UnityEngine." + className);
				if (t != null && typeof(Component).IsAssignableFrom(t))
				{
					return AddComponent(t);
				}
			}
			Debug.Log("AddComponent: no class named " + className);
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = components.OfType<T>().ToList();
			foreach (Transform t in transform)
			{
				found.AddRange(t.gameObject.GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}

		/// <summary>
		/// This stub only sets the flags and sends no OnEnable or OnDisable, unlike Unity.
		/// </summary>
		public void SetActiveRecursively(bool value)
		{
			activeSelf = value;
			foreach (Transform t in transform)
			{
				t.gameObject.SetActiveRecursively(value);
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		//reaches the private methods of every component of the object
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (Component c in components.ToArray())
			{
				found |= c.Call(methodName, value);
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
			{
				Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
			}
		}
	}

	public partial class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }

		//calls a method of this component by name, private ones too; an exception is logged, as Unity does
		internal bool Call(string methodName, object value)
		{
			for (Type t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (m != null && m.GetParameters().Length < 2)
				{
					try
					{
						m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
					}
					catch (TargetInvocationException e)
					{
						Debug.Log(e.InnerException);
					}
					return true;
				}
			}
			return false;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so changing it sends no OnEnable or OnDisable, as Unity's
		/// property does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public partial class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform _parent;
		internal List<Transform> children = new List<Transform>();

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public Transform GetChild(int index) { return children[index]; }

		//keeps the world pose
		public Transform parent { get { return _parent; } set { SetParent(value, true); } }

		public void SetParent(Transform value, bool worldPositionStays)
		{
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			if (_parent != null)
			{
				_parent.children.Remove(this);
			}
			_parent = value;
			if (value != null)
			{
				value.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				localScale = _parent == null ? s : Vector3.Scale(s, _parent.lossyScale.Inverse());
			}
		}

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			return Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), lossyScale.Inverse());
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			rotation = Quaternion.LookRotation(target.position - position, worldUp);
		}
	}
}
