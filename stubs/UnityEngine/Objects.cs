// Stand-in for the Unity engine: objects, components and the transform tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Clones the whole hierarchy: new components of the same types with their public fields
        /// copied, each reference to an object inside the original pointing at its clone, and the
        /// inspector calls of each UnityEvent retargeted the same way.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var clones = new Dictionary<Object, Object>();
            GameObject root = original as GameObject ?? (original as Component).gameObject;
            Clone(root, clones).name = root.name + "(Clone)";
            // Copies every public instance field and no private one, unlike Unity, which copies
            // serialized fields, private ones marked SerializeField among them.
            foreach (var pair in clones)
                if (pair.Key is Component component && !(component is Transform))
                    foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                        field.SetValue(pair.Value, Retarget(field.GetValue(component), clones));
            return (T)clones[original];
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> clones)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.localScale = original.transform.localScale;
            clones[original] = copy;
            clones[original.transform] = copy.transform;
            foreach (Component component in original.components.Skip(1))
                clones[component] = copy.AddComponent(component.GetType());
            foreach (Transform child in original.transform.children)
                Clone(child.gameObject, clones).transform.SetParent(copy.transform);
            return copy;
        }

        static object Retarget(object value, Dictionary<Object, Object> clones)
        {
            if (value is UnityEvent unityEvent) return unityEvent.Retarget(clones);
            return value is Object original && clones.TryGetValue(original, out Object copy) ? copy : value;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Queued for any Object, but Engine.Frame removes only GameObjects, so a destroyed
            // component stays in this stub, unlike Unity.
            Engine.destroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            Engine.objects.Add(this);
        }

        /// <summary>Deactivating stops the coroutines of every behaviour in the hierarchy, as in Unity.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value) Engine.StopCoroutines(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>This object first, then its children depth first; active objects only.</summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy) return null;
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty result in this stub, unlike Unity, which
            // throws.
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        public readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield; the frames run the rest.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }

    /// <summary>
    /// An empty class with none of the members of Unity's Animator.
    /// </summary>
    public class Animator : Component
    {
    }
}
