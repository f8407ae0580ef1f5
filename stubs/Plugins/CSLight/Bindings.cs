// Stand-in for the CSLight script engine's type bindings (a.S, its functions a.R), namespace, delegate and array
// bindings, and script instance (a.Y): members are reached by reflection unless a generated binding overrides them.
using System;
using System.Reflection;
using Value = A.A.tb;

namespace a
{
    public class S
    {
        public global::B.o type;
        public Type A;
        public string keyword;
        public R function;

        public S()
        {
        }

        public S(Type type, string keyword)
        {
            this.type = type;
            A = type;
            this.keyword = keyword ?? type.Name;
            function = new R(type);
        }

        public virtual object ConvertTo(global::A.A environment, object value, global::B.o targetType)
        {
            return R.convert(value, targetType);
        }

        public virtual bool MathLogic(global::A.A environment, global::B.n MathLogicType, object left, Value right)
        {
            return Equals(left, right.value) == (MathLogicType == global::B.n.C);
        }
    }

    public class R
    {
        const BindingFlags Static = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        const BindingFlags Instance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        Type m_type;

        public R(Type type)
        {
            m_type = type;
        }

        public virtual Value New(global::A.A environment, BetterList<Value> args)
        {
            foreach (ConstructorInfo c in m_type.GetConstructors())
                if (c.GetParameters().Length == args.size)
                    return value(m_type, c.Invoke(values(c.GetParameters(), args)));
            if (args.size == 0)
                return value(m_type, Activator.CreateInstance(m_type));
            throw new MissingMethodException(m_type.Name, ".ctor");
        }

        public virtual Value StaticCall(global::A.A environment, string Function, BetterList<Value> args)
        {
            return call(m_type, null, Function, args, Static);
        }

        public virtual Value StaticValueGet(global::A.A environment, string ValueName)
        {
            return get(m_type, null, ValueName, Static);
        }

        public virtual void StaticValueSet(global::A.A environment, string ValueName, object value)
        {
            set(m_type, null, ValueName, value, Static);
        }

        public virtual Value MemberCall(global::A.A environment, object Member, string Function, BetterList<Value> args, bool UseValueType = false)
        {
            return call(Member.GetType(), Member, Function, args, Instance);
        }

        public virtual Value MemberValueGet(global::A.A environment, object Member, string ValueName, bool UseValueType = false)
        {
            return get(Member.GetType(), Member, ValueName, Instance);
        }

        public virtual void MemberValueSet(global::A.A environment, object Member, string ValueName, object Value, bool UseValueType = false)
        {
            set(Member.GetType(), Member, ValueName, Value, Instance);
        }

        static Value call(Type t, object target, string name, BetterList<Value> args, BindingFlags flags)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
                if (m.Name == name && m.GetParameters().Length == args.size)
                {
                    object r = m.Invoke(target, values(m.GetParameters(), args));
                    return m.ReturnType == typeof(void) ? Value.Void : value(m.ReturnType, r);
                }
            throw new MissingMethodException(t.Name, name);
        }

        static Value get(Type t, object target, string name, BindingFlags flags)
        {
            FieldInfo f = t.GetField(name, flags);
            if (f != null)
                return value(f.FieldType, f.GetValue(target));
            PropertyInfo p = t.GetProperty(name, flags);
            if (p != null)
                return value(p.PropertyType, p.GetValue(target));
            throw new MissingMemberException(t.Name, name);
        }

        static void set(Type t, object target, string name, object v, BindingFlags flags)
        {
            FieldInfo f = t.GetField(name, flags);
            PropertyInfo p = f == null ? t.GetProperty(name, flags) : null;
            if (f != null)
                f.SetValue(target, convert(v, f.FieldType));
            else if (p != null)
                p.SetValue(target, convert(v, p.PropertyType));
            else
                throw new MissingMemberException(t.Name, name);
        }

        static object[] values(ParameterInfo[] ps, BetterList<Value> args)
        {
            object[] r = new object[ps.Length];
            for (int i = 0; i < r.Length; i++)
                r[i] = convert(args[i].value, ps[i].ParameterType);
            return r;
        }

        static Value value(Type t, object v)
        {
            return new Value { type = t, value = v };
        }

        // a script value as the C# type t: delegates re-bound, numbers and enums converted
        public static object convert(object v, Type t)
        {
            if (v == null || t == null || t.IsInstanceOfType(v))
                return v;
            if (t.IsEnum)
                return Enum.ToObject(t, v);
            Delegate d = v as Delegate;
            if (d != null && typeof(Delegate).IsAssignableFrom(t))
                return Delegate.CreateDelegate(t, d.Target, d.Method);
            return Convert.ChangeType(v, t);
        }
    }

    // a namespace made known to scripts, e.g. "UnityEngine"
    public class u : S
    {
        public u(string name)
        {
            keyword = name;
        }
    }

    // delegate bindings (no arguments, 1 to 4 type arguments)
    public class C : S { public C(Type type, string keyword) : base(type, keyword) { } }
    public class d<T> : S { public d(Type type, string keyword) : base(type, keyword) { } }
    public class F<T1, T2> : S { public F(Type type, string keyword) : base(type, keyword) { } }
    public class I<T> : S { public I(Type type, string keyword) : base(type, keyword) { } }
    public class M<T1, T2, T3> : S { public M(Type type, string keyword) : base(type, keyword) { } }
    public class O<T1, T2, T3, T4> : S { public O(Type type, string keyword) : base(type, keyword) { } }

    // T[] binding
    public class V<T> : S
    {
        public V(string keyword) : base(typeof(T[]), keyword) { }
    }

    // an instance of a script class: its binding and the object
    public class Y
    {
        public S type;
        public object value;

        public Y(S type, object value)
        {
            this.type = type;
            this.value = value;
        }
    }
}
