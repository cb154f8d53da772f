// Stand-in for the Unity engine's MonoBehaviour and the attributes the scripts put on their fields.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, it has no enabled flag: scripts run while their object is active.
    /// </summary>
    public class MonoBehaviour
    {
        public GameObject gameObject { get; internal set; }
        internal bool started;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopAllCoroutines(this);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
