// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): script base class; its messages are called by PlayerLoop, coroutines run there.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by PlayerLoop.
        internal bool awakeCalled_;
        internal bool enableCalled_;
        internal bool startCalled_;
        internal bool destroyCalled_;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = PlayerLoop.FindMessage(GetType(), methodName, value == null ? -1 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
            return Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutine.Stop(this, c => ReferenceEquals(c.root_, routine));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
            {
                return;
            }
            Coroutine.Stop(this, c => ReferenceEquals(c, routine));
        }

        public void StopCoroutine(string methodName)
        {
            Coroutine.Stop(this, c => c.methodName_ == methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutine.Stop(this, c => true);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
