using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace HelloExtension
{
    // Runs the program's awaits on the main thread: a continuation is handed to the main thread's context and resumed after one frame.
    public class HelloCoroutine : MonoBehaviour
    {
        private static HelloCoroutine _Ins;
        private static SynchronizationContext _Context;

        void Awake()
        {
            _Ins = this;
            _Context = SynchronizationContext.Current;
        }

        public static void Run(Action continuation)
        {
            _Context.Post(_ => _Ins.StartCoroutine(NextFrame(continuation)), null);
        }

        private static IEnumerator NextFrame(Action continuation)
        {
            yield return null;
            continuation();
        }
    }
}
