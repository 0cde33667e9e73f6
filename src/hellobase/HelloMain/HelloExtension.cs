using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HelloExtension
{
    // await new HelloWaitForUpdate(): continues on the main thread at the next frame, from any thread.
    public class HelloWaitForUpdate : CustomYieldInstruction
    {
        public override bool keepWaiting
        {
            get { return false; }
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter();
        }

        public class Awaiter : INotifyCompletion
        {
            public bool IsCompleted
            {
                get { return false; }
            }

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                HelloCoroutine.Run(continuation);
            }
        }
    }

    // await new HelloWaitForBackgroundThread(): continues on a thread-pool thread.
    public class HelloWaitForBackgroundThread
    {
        public ConfiguredTaskAwaitable.ConfiguredTaskAwaiter GetAwaiter()
        {
            return Task.Run(() => { }).ConfigureAwait(false).GetAwaiter();
        }
    }
}
