// Stand-in for the Unity engine, not Unity's own code: the objects of a scene and their
// components, with only what src/, example/ and tests/ call.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the object with its children and components; the copy is live in the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.Copy();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Takes the object out of the scene and out of its parent's children at once.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            if (obj.transform.parent == null)
            {
                Engine.roots.Remove(obj);
            }
            else
            {
                obj.transform.parent.children.Remove(obj.transform);
            }
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool kept;

        /// <summary>
        /// Like the engine's, a new object stands in the scene until it is given a parent.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        public Transform transform { get; }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name);
            copy.active = active;
            foreach (Component component in components)
            {
                if (!(component is Transform))
                {
                    Component clone = component.Clone();
                    clone.gameObject = copy;
                    copy.components.Add(clone);
                }
            }
            foreach (Transform child in transform.children)
            {
                Transform childCopy = child.gameObject.Copy().transform;
                childCopy.Attach(copy.transform);
                childCopy.localPosition = child.localPosition;
                childCopy.localRotation = child.localRotation;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        internal Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// Calls the script's own Start or Update, private as the engine allows, if it has one.
        /// </summary>
        internal void Call(string method)
        {
            MethodInfo found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (found != null)
            {
                found.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }
}
