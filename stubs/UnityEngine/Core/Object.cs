// Stand-in for UnityEngine.Object (Unity engine): the base of every engine object, with a name, Unity's
// "destroyed equals null" comparison, deferred Destroy and Instantiate (cloning through CloneObject).
namespace UnityEngine
{
    /// <summary>Base class of all objects the engine manages.</summary>
    public class Object
    {
        #region Properties
        /// <summary>The object's name.</summary>
        public virtual string name
        {
            get => m_Name;
            set => m_Name = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Destroys the object at the end of the current frame (see <see cref="Engine.Step"/>); null is ignored.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        /// <summary>
        /// Clones the object; a GameObject (or a component's GameObject) is copied with its whole tree.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return InstantiateCore(original, null, false, default, default);
        }

        /// <summary>
        /// Clones the object under a parent, keeping the original's local position, rotation and scale.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return InstantiateCore(original, parent, false, default, default);
        }

        /// <summary>Clones the object and places the copy at a world position and rotation.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return InstantiateCore(original, null, true, position, rotation);
        }

        /// <summary>Unity's null comparison: a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        /// <summary>Negation of <see cref="op_Equality"/>.</summary>
        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>Makes the copy used by Instantiate; the default is a shallow member-wise copy.</summary>
        internal virtual Object CloneObject()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>Called when the deferred destroy of this object happens.</summary>
        protected internal virtual void OnDestroyed()
        {
        }

        private static T InstantiateCore<T>(T original, Transform parent, bool setPose, Vector3 position,
            Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                Object copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            GameObject root = (GameObject)source.CloneObject();
            root.name = source.name + "(Clone)";
            if (parent is not null)
            {
                root.transform.SetParent(parent, false);
            }
            if (setPose)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            Engine.RefreshHierarchy(root);
            if (original is Component component)
            {
                return (T)(Object)root.m_Components[source.m_Components.IndexOf(component)];
            }
            return (T)(Object)root;
        }
        #endregion

        #region Fields
        internal bool m_Destroyed = false;
        private string m_Name = string.Empty;
        #endregion
    }
}
