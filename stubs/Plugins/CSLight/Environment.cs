// Stand-in for the CSLight script engine's environment (A.tc) and call context (A.A, value A.A.tb): no interpreter.
// A script class is a C# type registered with the environment (B.Q.a() registers the game's types); members are
// reached through the type's binding (a.S.function, an a.R), which the game's generated bindings override and
// which otherwise works by reflection. API for a manager (CSLightMng):
//   env.A(binding)                             register a type binding (a.S) under its keyword
//   a.S t = env.FindType("CSVipCfg")           binding registered under that name, or null
//   object r = env.CallStatic("CSVipCfg", "getFullFatigue", args...)   static function of a registered type
//   a.Y y = env.New("CSUIShop", args...)       new instance of a registered type (binding + object)
//   object r = env.CallMember(y, "show", args...)   member function of an instance (a.Y or any object)
//   env.SetMember(y, "m_uiAction", value)      set a member field or property of an instance
using System;
using System.Collections.Generic;

namespace A
{
    public class tc
    {
        public global::B.N logger;
        Dictionary<string, global::a.S> m_names = new Dictionary<string, global::a.S>();
        Dictionary<Type, global::a.S> m_types = new Dictionary<Type, global::a.S>();

        public tc(global::B.N logger)
        {
            this.logger = logger;
        }

        public void A(global::a.S type)
        {
            m_names[type.keyword] = type;
            if (type.A != null)
                m_types[type.A] = type;
        }

        // binding of a C# type: the registered one, else a plain reflection binding
        public global::a.S A(global::B.o type)
        {
            global::a.S s;
            if (!m_types.TryGetValue(type, out s))
                m_types[type] = s = new global::a.S(type, null);
            return s;
        }

        public global::a.S FindType(string name)
        {
            global::a.S s;
            m_names.TryGetValue(name, out s);
            return s;
        }

        public object CallStatic(string type, string function, params object[] args)
        {
            return must(type).function.StaticCall(new A(this), function, list(args)).value;
        }

        public global::a.Y New(string type, params object[] args)
        {
            global::a.S s = must(type);
            return new global::a.Y(s, s.function.New(new A(this), list(args)).value);
        }

        public object CallMember(object instance, string function, params object[] args)
        {
            object v = value(instance);
            return binding(instance).function.MemberCall(new A(this), v, function, list(args)).value;
        }

        public void SetMember(object instance, string name, object val)
        {
            binding(instance).function.MemberValueSet(new A(this), value(instance), name, val);
        }

        global::a.S must(string name)
        {
            global::a.S s = FindType(name);
            if (s == null)
            {
                logger.Log_Error("CSLight: no type registered as " + name);
                throw new KeyNotFoundException(name);
            }
            return s;
        }

        global::a.S binding(object instance)
        {
            global::a.Y y = instance as global::a.Y;
            return y != null ? y.type : A(instance.GetType());
        }

        static object value(object instance)
        {
            global::a.Y y = instance as global::a.Y;
            return y != null ? y.value : instance;
        }

        static BetterList<A.tb> list(object[] args)
        {
            BetterList<A.tb> l = new BetterList<A.tb>();
            foreach (object v in args ?? new object[0])
                l.Add(new A.tb { type = v == null ? typeof(object) : v.GetType(), value = v });
            return l;
        }
    }

    public class A
    {
        public tc aaz;

        public A(tc environment)
        {
            aaz = environment;
        }

        public class tb
        {
            public static tb Void = new tb { type = typeof(void) };
            public global::B.o type;
            public object value;
        }
    }
}
