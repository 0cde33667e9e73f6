// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the inspector-wired (persistent) calls of a view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        readonly List<(Object target, string method)> _Persistent = new List<(Object, string)>();
        protected readonly List<Delegate> _Listeners = new List<Delegate>();

        internal void AddPersistent(Object target, string method) => _Persistent.Add((target, method));
        public void RemoveAllListeners() => _Listeners.Clear();

        // A copy keeps the persistent calls (pointed at the copy's objects) and drops runtime listeners, as Instantiate does.
        internal UnityEventBase CopyPersistent(Func<Object, Object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in _Persistent) e._Persistent.Add((remap(p.target), p.method));
            return e;
        }

        protected void InvokeAll(object[] args)
        {
            foreach (var (target, method) in _Persistent.ToArray())
            {
                if (!target) continue;
                var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= args.Length);
                // A persistent call gets the event's own arguments, cut to the method's parameter
                // count; Unity's persistent calls can instead pass a fixed argument set in the
                // inspector, which this stub does not keep.
                try { m?.Invoke(target, args.Take(m.GetParameters().Length).ToArray()); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (var l in _Listeners.ToArray())
            {
                try { l.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => _Listeners.Add(call);
        public void RemoveListener(UnityAction call) => _Listeners.Remove(call);
        public void Invoke() => InvokeAll(new object[0]);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => _Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _Listeners.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }
}
