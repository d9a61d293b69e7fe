// Stand-in for Unity's engine (UnityEngine): the scene's objects, their components and transforms (Unity 3 API).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string m_Name = "";
		internal bool m_Destroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public static bool operator ==(Object _a, Object _b)
		{
			bool bNullA = (object)_a == null || _a.m_Destroyed, bNullB = (object)_b == null || _b.m_Destroyed;
			return bNullA || bNullB ? bNullA && bNullB : ReferenceEquals(_a, _b);
		}
		public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
		public static implicit operator bool(Object _o) { return _o != null; }

		public static Object Instantiate(Object _Original)
		{
			// Only GameObjects can be cloned here, and any other Object throws an
			// InvalidCastException; Unity also clones components and assets.
			GameObject pSource = (GameObject)_Original;
			Dictionary<Object, Object> aMap = new Dictionary<Object, Object>();
			GameObject pClone = CloneTree(pSource, null, aMap);
			foreach (KeyValuePair<Object, Object> pPair in aMap)
			{
				if (!(pPair.Key is Component)) continue;
				for (Type t = pPair.Key.GetType(); t != typeof(Component); t = t.BaseType)
				{
					// Only public fields are copied, unlike Unity, which also copies private
					// fields marked for serialization.
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					{
						object oValue = f.GetValue(pPair.Key);
						Object pMapped;
						if (oValue is Object && aMap.TryGetValue((Object)oValue, out pMapped)) oValue = pMapped;
						f.SetValue(pPair.Value, oValue);
					}
				}
			}
			pClone.name = pSource.name + "(Clone)";
			return pClone;
		}

		public static Object Instantiate(Object _Original, Vector3 _vPosition, Quaternion _qRotation)
		{
			GameObject pClone = (GameObject)Instantiate(_Original);
			pClone.transform.position = _vPosition;
			pClone.transform.rotation = _qRotation;
			return pClone;
		}

		static GameObject CloneTree(GameObject _Source, Transform _Parent, Dictionary<Object, Object> _Map)
		{
			GameObject pClone = new GameObject(_Source.name);
			_Map[_Source] = pClone;
			pClone.active = _Source.active;
			pClone.layer = _Source.layer;
			pClone.isStatic = _Source.isStatic;
			pClone.transform.m_Parent = _Parent;
			if (_Parent != null) _Parent.m_Children.Add(pClone.transform);
			pClone.transform.localPosition = _Source.transform.localPosition;
			pClone.transform.localRotation = _Source.transform.localRotation;
			pClone.transform.localScale = _Source.transform.localScale;
			_Map[_Source.transform] = pClone.transform;
			foreach (Component c in _Source.m_Components)
			{
				if (c is Transform) continue;
				_Map[c] = pClone.AddComponent(c.GetType());
			}
			foreach (Transform pChild in _Source.transform.m_Children)
				CloneTree(pChild.gameObject, pClone.transform, _Map);
			return pClone;
		}

		public static void DestroyImmediate(Object _Obj)
		{
			GameObject pObj = _Obj as GameObject;
			if (pObj != null)
			{
				pObj.transform.parent = null;
				DestroyTree(pObj);
			}
			else if (_Obj is Component)
			{
				((Component)_Obj).gameObject.m_Components.Remove((Component)_Obj);
			}
			// Any other kind of Object is only flagged as destroyed.
			_Obj.m_Destroyed = true;
		}

		static void DestroyTree(GameObject _Obj)
		{
			foreach (Transform pChild in _Obj.transform.m_Children) DestroyTree(pChild.gameObject);
			foreach (Component c in _Obj.m_Components) c.m_Destroyed = true;
			_Obj.m_Destroyed = true;
			GameObject.s_All.Remove(_Obj);
		}

		public static Object[] FindObjectsOfType(Type _Type)
		{
			List<Object> aFound = new List<Object>();
			foreach (GameObject pObj in GameObject.s_All)
			{
				if (!pObj.active) continue;
				if (_Type == typeof(GameObject)) aFound.Add(pObj);
				else foreach (Component c in pObj.m_Components) if (_Type.IsInstanceOfType(c)) aFound.Add(c);
			}
			Object[] aResult = (Object[])Array.CreateInstance(_Type, aFound.Count);
			aFound.CopyTo(aResult);
			return aResult;
		}

		public static Object[] FindSceneObjectsOfType(Type _Type) { return FindObjectsOfType(_Type); }
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_All = new List<GameObject>();
		internal List<Component> m_Components = new List<Component>();

		public bool active = true;
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }

		public GameObject(string _Name)
		{
			name = _Name;
			s_All.Add(this);
			AddComponent(typeof(Transform));
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)m_Components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_Components) if (c is T) return (T)c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			return m_Components.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type _Type)
		{
			// Awake is not called here; it runs on the next Host.Step, unlike Unity, which calls
			// it inside AddComponent when the object is active.
			Component c = (Component)Activator.CreateInstance(_Type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour) Host.Register((MonoBehaviour)c);
			return c;
		}

		public void SetActiveRecursively(bool _bActive)
		{
			active = _bActive;
			foreach (Transform pChild in transform.m_Children) pChild.gameObject.SetActiveRecursively(_bActive);
		}

		// "Name" finds any active object of that name; "A/B/C" is a path from a root object.
		public static GameObject Find(string _Name)
		{
			int iSlash = _Name.IndexOf('/');
			foreach (GameObject pObj in s_All)
			{
				if (iSlash < 0)
				{
					if (pObj.name == _Name && pObj.active) return pObj;
				}
				else if (pObj.transform.parent == null && pObj.name == _Name.Substring(0, iSlash))
				{
					Transform pFound = pObj.transform.FindChild(_Name.Substring(iSlash + 1));
					if (pFound != null && pFound.gameObject.active) return pFound.gameObject;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 vPosition = position;
				Quaternion qRotation = rotation;
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (m_Parent != null) m_Parent.m_Children.Add(this);
				position = vPosition;
				rotation = qRotation;
			}
		}

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public int childCount { get { return m_Children.Count; } }

		public int GetChildCount() { return m_Children.Count; }
		public Transform GetChild(int _iIndex) { return m_Children[_iIndex]; }

		// A path of child names, inactive children too.
		public Transform FindChild(string _Path)
		{
			Transform pCurrent = this;
			foreach (string sName in _Path.Split('/'))
			{
				pCurrent = pCurrent.m_Children.Find(t => t.name == sName);
				if (pCurrent == null) return null;
			}
			return pCurrent;
		}

		public Vector3 TransformPoint(Vector3 _vPoint)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, _vPoint);
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 _vPoint)
		{
			Vector3 v = Quaternion.Inverse(localRotation) * ((m_Parent == null ? _vPoint : m_Parent.InverseTransformPoint(_vPoint)) - localPosition);
			return new Vector3(localScale.x == 0 ? 0 : v.x / localScale.x, localScale.y == 0 ? 0 : v.y / localScale.y, localScale.z == 0 ? 0 : v.z / localScale.z);
		}

		// Unity 3's RotateAround(axis, angle): radians, about the object's own position.
		public void RotateAround(Vector3 _vAxis, float _fAngle)
		{
			rotation = Quaternion.AngleAxis(_fAngle / Mathf.Deg2Rad, _vAxis) * rotation;
		}
	}
}
