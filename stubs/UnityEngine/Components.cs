// Stands in for Unity's built-in components: Component, Behaviour, MonoBehaviour, Transform and the few others the game uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components reach their object's name, transform and lookups through gameObject, and
    /// MonoBehaviour coroutines are queued on Engine.
    /// </summary>
    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing it sends no OnEnable or OnDisable, unlike Unity, which does.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs up to the first yield now; Engine.Update resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even when the object is inactive, where Unity logs an error and starts
            // nothing.
            Coroutine c = new Coroutine(this, routine);
            c.Step();
            if (!c.done)
            {
                Engine.coroutines.Add(c);
            }
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines)
            {
                if (ReferenceEquals(c.owner, this))
                {
                    c.done = true;
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (!ReferenceEquals(parentTransform, null))
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (!ReferenceEquals(value, null))
                {
                    value.children.Add(this);
                }
                gameObject.AwakeTree();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    // Shows nothing: Play has nothing to start.
    public class ParticleSystem : Component
    {
        public bool playOnAwake { get; set; }

        public void Play()
        {
        }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 center { get; set; }
        public Vector2 size { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            // Only prints the clip name; Unity plays the sound.
            Console.WriteLine("[audio] " + clip.name);
        }
    }
}
