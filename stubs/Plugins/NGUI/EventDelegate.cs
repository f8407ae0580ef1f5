// Stand-in for NGUI's EventDelegate: a callback, or a target's method by name with parameters, run by Execute.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public class Parameter
    {
        public object value;
        public Parameter() { }
        public Parameter(object value) { this.value = value; }
    }

    Callback mCallback;
    public MonoBehaviour mTarget; // serialized: a copy by Instantiate calls the copy's method
    public string mMethodName;
    Parameter[] mParameters;

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    MethodInfo method
    {
        get { return mTarget == null ? null : mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }
    }

    // One slot a parameter of the target method, filled by the caller.
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                MethodInfo mi = method;
                int n = mi == null ? 0 : mi.GetParameters().Length;
                mParameters = new Parameter[n];
                for (int i = 0; i < n; ++i) mParameters[i] = new Parameter();
            }
            return mParameters;
        }
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        MethodInfo mi = method;
        if (mi == null) return false;
        Parameter[] ps = parameters;
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; ++i) args[i] = ps[i].value;
        mi.Invoke(mTarget, args);
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray()) del.Execute();
    }
}
