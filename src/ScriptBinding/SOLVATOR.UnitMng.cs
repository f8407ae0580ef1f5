/*
 * Exposes SOLVATOR.UnitMng by name. The constructor registers the type under the keyword from
 * ta.aax.Od(), and MathLogic compares values with UnityEngine.Object operators. UnitMngFunctions
 * offers construction, the MonoSingleton<UnitMng> HasInstance and Instance values, and two member
 * values, ListenerCount and m_cachedTransform.
 */
namespace ScriptBinding
{
    public class UnitMngBinding : a.S
    {
        public UnitMngBinding() : base()
        {
            type = (global::B.o)typeof(SOLVATOR.UnitMng);
            this.A = (System.Type)type;
            keyword = ta.aax.Od();
            function = new global::ScriptBinding.UnitMngBinding.UnitMngFunctions((System.Type)type);
        }

        public override System.Object ConvertTo(global::A.A environment, object value, global::B.o targetType)
        {
            return (SOLVATOR.UnitMng)value;
        }

        /// <summary>
        /// Same comparison as UnitGeneratorBinding.MathLogic: Unity's operators treat a destroyed
        /// object as equal to null, and a value that is not a UnityEngine.Object throws
        /// InvalidCastException.
        /// </summary>
        public override bool MathLogic(global::A.A environment, global::B.n MathLogicType, object left, global::A.A.tb right)
        {
            if (MathLogicType == global::B.n.C)
            {
                return (UnityEngine.Object)left == (UnityEngine.Object)right.value;
            }
            else if (MathLogicType == global::B.n.c)
            {
                return (UnityEngine.Object)left != (UnityEngine.Object)right.value;
            }

            return base.MathLogic(environment, MathLogicType, left, right);
        }

        /// <summary>
        /// This class has no StaticCall, MemberCall or MemberValueSet override, so calls and writes
        /// by name go entirely to the base class.
        /// </summary>
        public class UnitMngFunctions : a.R
        {
            public UnitMngFunctions(System.Type targetType) : base(targetType)
            {
            }

            /// <summary>
            /// args is ignored; each request creates a new UnitMng with new.
            /// </summary>
            public override global::A.A.tb New(global::A.A environment, BetterList<global::A.A.tb> args)
            {
                global::A.A.tb result = new global::A.A.tb();
                result.type = (global::B.o)typeof(SOLVATOR.UnitMng);
                result.value = new SOLVATOR.UnitMng();

                return result;
            }

            /// <summary>
            /// Same HasInstance and Instance pair as UnitGeneratorBinding, read from
            /// MonoSingleton&lt;UnitMng&gt;.
            /// </summary>
            public override global::A.A.tb StaticValueGet(global::A.A environment, string ValueName)
            {
                if (ValueName == ta.aax.ID())
                {
                    global::A.A.tb result_1 = new global::A.A.tb();
                    result_1.type = (global::B.o)typeof(System.Boolean);
                    result_1.value = (System.Boolean)SOLVATOR.MonoSingleton<SOLVATOR.UnitMng>.HasInstance;

                    return result_1;
                }
                else if (ValueName == ta.aax.Id())
                {
                    global::A.A.tb result_2 = new global::A.A.tb();
                    result_2.type = (global::B.o)typeof(SOLVATOR.UnitMng);
                    result_2.value = (SOLVATOR.UnitMng)SOLVATOR.MonoSingleton<SOLVATOR.UnitMng>.Instance;

                    return result_2;
                }

                return base.StaticValueGet(environment, ValueName);
            }

            public override global::A.A.tb MemberValueGet(global::A.A environment, object Member, string ValueName, bool UseValueType = false)
            {
                global::A.A.tb result;

                {
                    if (ValueName == ta.aax.JD())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        // ListenerCount is cast to Int32 and boxed, so the caller gets the count
                        // as it stood at the moment of the read.
                        result.value = (System.Int32)((SOLVATOR.UnitMng)Member).ListenerCount;
                        return result;
                    }
                    else if (ValueName == ta.aax.IL())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(UnityEngine.Transform);
                        result.value = (UnityEngine.Transform)((SOLVATOR.UnitMng)Member).m_cachedTransform;
                        return result;
                    }
                }

                // Unmatched names go to the base class with UseValueType forwarded.
                return base.MemberValueGet(environment, Member, ValueName, UseValueType);
            }
        }
    }
}
