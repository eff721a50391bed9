// Stand-in for the Unity engine, not Unity's own code: where an object stands, relative to its
// parent, with only what src/, example/ and tests/ call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        /// <summary>
        /// World position: a child follows its parent's position and rotation, and setting it
        /// moves this object alone.
        /// </summary>
        public Vector3 position
        {
            get
            {
                return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            }
            set
            {
                localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
            }
        }

        public Quaternion rotation
        {
            get
            {
                return parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            }
            set
            {
                localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
            }
        }

        /// <summary>
        /// Setting it keeps the object where it stands in the world, and takes it out of the
        /// scene's roots.
        /// </summary>
        public Transform parent
        {
            get
            {
                return parentTransform;
            }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Attach(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// Turns the object in its own space.
        /// </summary>
        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        internal void Attach(Transform newParent)
        {
            if (parentTransform == null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            newParent.children.Add(this);
        }
    }
}
