// Stand-in for the CSLight script engine's type wrapper (B.o), compare kinds (B.n), logger (B.N) and List<T> binding (B.C<T>).
using System;
using System.Collections.Generic;

namespace B
{
    public class o
    {
        public Type type;

        public o(Type type)
        {
            this.type = type;
        }

        public static implicit operator o(Type type) { return type == null ? null : new o(type); }
        public static implicit operator Type(o t) { return t == null ? null : t.type; }
    }

    // C: ==, c: !=
    public enum n { C, c }

    public interface N
    {
        void Log(string message);
        void Log_Warn(string message);
        void Log_Error(string message);
    }

    public class C<T> : global::a.S
    {
        public C(string keyword) : base(typeof(List<T>), keyword) { }
    }
}
