// Stands in for UnityEngine.Object: names, destroyed objects compare equal to null, Destroy.
namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
            {
                return !Alive(a) && !Alive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj)
        {
            if (!Alive(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.transform.parent = null;
            }
            // A destroyed component leaves its object (Unity removes it at the end of the frame).
            Component component = obj as Component;
            if (component != null)
            {
                component.gameObject.components.Remove(component);
            }
            // The object counts as destroyed at once, so it equals null right away, whereas
            // Unity's Destroy takes effect only after the current Update loop.
            obj.destroyed = true;
        }
    }
}
