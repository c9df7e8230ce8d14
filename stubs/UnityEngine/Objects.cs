// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and a Transform hierarchy. The frame loop that drives them is EngineLoop.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool aNull = !a, bNull = !b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Destruction here happens at once: OnDestroy is sent and the object is unlinked within
		/// this call. Unity instead defers the actual destroy until after the current frame's
		/// update loop.
		/// </summary>
		public static void Destroy(Object obj) {
			GameObject go = obj as GameObject;
			if (go) {
				go.DestroyTree();
				if (go.transform.parent) {
					go.transform.parent.children.Remove(go.transform);
				}
			} else if (obj is Component c && c) {
				c.destroyed = true;
				EngineLoop.SendTo(c, "OnDestroy");
				c.gameObject.components.Remove(c);
			}
		}

		/// <summary>Clones a GameObject with its components and children, as a prefab is instantiated.</summary>
		public static Object Instantiate(Object original) {
			// Only a GameObject can be cloned here, so a Component passed in fails the cast. Unity
			// instead clones that component's whole GameObject and returns the matching component.
			GameObject go = (GameObject)original;
			List<Behaviour> added = new List<Behaviour>();
			GameObject clone = go.Clone(null, added);
			clone.name = go.name + "(Clone)";
			foreach (Behaviour b in added) {
				EngineLoop.Added(b);
			}
			return clone;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		readonly Transform ownTransform;
		bool active = true;

		public int layer;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			EngineLoop.objects.Add(this);
		}

		public Transform transform { get { return ownTransform; } }
		public bool activeInHierarchy { get { return active && !destroyed && (!ownTransform.parent || ownTransform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only the flag changes in this stub. Unity also sends OnEnable or OnDisable to the
		/// object's behaviours when the active state changes.
		/// </summary>
		public void SetActive(bool value) {
			active = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b) {
				EngineLoop.Added(b);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components) {
				if (c is T t) {
					return t;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component {
			List<T> found = new List<T>();
			foreach (Component c in components) {
				if (c is T t) {
					found.Add(t);
				}
			}
			return found.ToArray();
		}

		internal GameObject Clone(Transform parent, List<Behaviour> added) {
			GameObject clone = new GameObject(name);
			clone.layer = layer;
			clone.active = active;
			clone.transform.parent = parent;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localScale = transform.localScale;
			foreach (Component c in components) {
				if (!(c is Transform)) {
					Component copy = c.CloneFor(clone);
					if (copy is Behaviour b) {
						added.Add(b);
					}
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Clone(clone.transform, added);
			}
			return clone;
		}

		internal void DestroyTree() {
			if (destroyed) {
				return;
			}
			destroyed = true;
			foreach (Component c in components.ToArray()) {
				c.destroyed = true;
				EngineLoop.SendTo(c, "OnDestroy");
			}
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.DestroyTree();
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		internal Component CloneFor(GameObject owner) {
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			owner.components.Add(copy);
			return copy;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour {
	}

	/// <summary>Position, rotation and scale relative to a parent.</summary>
	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		Vector3 ownPosition = Vector3.zero;
		Quaternion ownRotation = Quaternion.identity;
		Vector3 ownScale = Vector3.one;
		int changes;

		public Vector3 localPosition { get { return ownPosition; } set { ownPosition = value; changes++; } }
		public Quaternion localRotation { get { return ownRotation; } set { ownRotation = value; changes++; } }
		public Vector3 localScale { get { return ownScale; } set { ownScale = value; changes++; } }

		/// <summary>Grows whenever this transform or one of its parents changes.</summary>
		internal int Stamp() {
			return changes + (parentTransform ? parentTransform.Stamp() : 0);
		}

		/// <summary>Setting the parent keeps the world position and rotation, as in the engine.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				changes++;
				if (value) {
					value.children.Add(this);
				}
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get { return TransformPoint(Vector3.zero); }
			set { localPosition = parentTransform ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation {
			get { return parentTransform ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformDirection(Vector3 direction) {
			return rotation * direction;
		}

		public Vector3 TransformPoint(Vector3 point) {
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parentTransform ? parentTransform.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 p = (parentTransform ? parentTransform.InverseTransformPoint(point) : point) - localPosition;
			p = Quaternion.Inverse(localRotation) * p;
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		public void LookAt(Vector3 target, Vector3 worldUp) {
			rotation = Quaternion.LookRotation(target - position, worldUp);
		}
	}
}
