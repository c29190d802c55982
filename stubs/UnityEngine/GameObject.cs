// Stands in for UnityEngine.GameObject: components, active state, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each object owns its components and a Transform made first; adding a component registers it
    /// with Engine unless in asset mode, fills its empty reference fields and wakes it when the
    /// object is active in hierarchy.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        // Prefabs and bundle assets: never get messages and are not part of the world.
        internal bool isAsset = Engine.assetMode;
        Transform trans;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            trans = AddComponent<Transform>();
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return trans; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Sends no OnEnable or OnDisable, as Unity would.
            active = value;
            AwakeTree();
        }

        // Awake for the components that have just become active in hierarchy.
        internal void AwakeTree()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                Engine.Awake(c);
            }
            foreach (Transform child in trans.children.ToArray())
            {
                child.gameObject.AwakeTree();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (!isAsset)
            {
                Engine.all.Add(c);
            }
            if (!(c is Transform))
            {
                Engine.Fill(c);
                if (activeInHierarchy)
                {
                    Engine.Awake(c);
                }
            }
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(list, includeInactive);
            }
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive) where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (Transform child in trans.children)
            {
                if (includeInactive || child.gameObject.active)
                {
                    child.gameObject.Collect(list, includeInactive);
                }
            }
        }

        public static GameObject Find(string name)
        {
            foreach (Component c in Engine.all)
            {
                if (c is Transform && !c.destroyed && c.gameObject.name == name && c.gameObject.activeInHierarchy)
                {
                    return c.gameObject;
                }
            }
            return null;
        }

        // Calls the method on every script of this object (plugin callbacks arrive this way).
        public void SendMessage(string methodName, object value)
        {
            // A method no component has is skipped silently, whereas Unity's default SendMessage
            // logs an error for a missing receiver.
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName, 1);
                if (m != null)
                {
                    Engine.Invoke(c, m, new object[] { value });
                }
            }
        }
    }
}
