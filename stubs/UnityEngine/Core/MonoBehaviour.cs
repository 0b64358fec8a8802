// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): script base class; its messages are called by PlayerLoop, coroutines run there.
using System;
using System.Collections;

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
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
            {
                return;
            }
            Coroutine.Stop(this, c => ReferenceEquals(c, routine));
        }

        public void StopAllCoroutines()
        {
            Coroutine.StopAll(this);
        }
    }
}
