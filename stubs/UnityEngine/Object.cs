// Stands in for UnityEngine.Object: names, destroyed objects compare equal to null, Instantiate/Destroy.
using System.Collections.Generic;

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

        // A fresh object with the same component types (their fields filled anew); children are not copied.
        public static Object Instantiate(Object original)
        {
            Component comp = original as Component;
            GameObject source = comp != null ? comp.gameObject : (GameObject)original;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.active = source.activeSelf;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.ToArray())
            {
                if (!(c is Transform))
                {
                    clone.AddComponent(c.GetType());
                }
            }
            return comp != null ? clone.GetComponent(comp.GetType()) : clone;
        }

        public static void Destroy(Object obj)
        {
            if (!Alive(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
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
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    return;
                }
                comp.gameObject.components.Remove(comp);
            }
            obj.destroyed = true;
        }
    }
}
