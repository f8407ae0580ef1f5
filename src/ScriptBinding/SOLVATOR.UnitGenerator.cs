/*
 * Exposes SOLVATOR.UnitGenerator to the same name-based dispatch as the other bindings. The
 * constructor registers the type and the keyword from ta.aax.nV(), and MathLogic compares values
 * through UnityEngine.Object operators. The nested UnitGeneratorFunctions maps names to four
 * static gen* methods, the MonoSingleton<UnitGenerator> HasInstance and Instance values, six
 * int-array members and m_cachedTransform. Before each gen* call, a non-null callback argument is
 * converted to UnitGenerator.unitGeneratorDone through the object that environment.aaz.A returns
 * for its runtime type. Kinds and names not handled here go to the base class.
 */
namespace ScriptBinding
{
    /// <summary>
    /// Unlike UnitAttrSetBinding, this binding also overrides MathLogic, for comparisons between
    /// UnitGenerator values.
    /// </summary>
    public class UnitGeneratorBinding : a.S
    {
        public UnitGeneratorBinding() : base()
        {
            type = (global::B.o)typeof(SOLVATOR.UnitGenerator);
            this.A = (System.Type)type;
            keyword = ta.aax.nV();
            function = new global::ScriptBinding.UnitGeneratorBinding.UnitGeneratorFunctions((System.Type)type);
        }

        /// <summary>
        /// A plain cast: null passes, and any value that is not a UnitGenerator throws
        /// InvalidCastException.
        /// </summary>
        public override System.Object ConvertTo(global::A.A environment, object value, global::B.o targetType)
        {
            return (SOLVATOR.UnitGenerator)value;
        }

        /// <summary>
        /// Handles only the B.n.C and B.n.c kinds. Both sides are cast to UnityEngine.Object so
        /// Unity's overloaded == and != apply, under which a destroyed object compares equal to
        /// null. A left or right.value that is not a UnityEngine.Object throws
        /// InvalidCastException, while a null right.value is allowed.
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

        public class UnitGeneratorFunctions : a.R
        {
            public UnitGeneratorFunctions(System.Type targetType) : base(targetType)
            {
            }

            /// <summary>
            /// args is ignored and the generator is created with new; this binding attaches it to
            /// no GameObject.
            /// </summary>
            public override global::A.A.tb New(global::A.A environment, BetterList<global::A.A.tb> args)
            {
                global::A.A.tb result = new global::A.A.tb();
                result.type = (global::B.o)typeof(SOLVATOR.UnitGenerator);
                result.value = new SOLVATOR.UnitGenerator();

                return result;
            }

            /// <summary>
            /// Argument positions are fixed per name. genScriptDevil and genScriptSprite take an
            /// info object, a Vector3, a float and a callback at index 3. genScriptPlayer takes a
            /// Unit, a VocationData and a callback at index 2. genScriptUnit takes seven entries
            /// with the callback last. Each branch returns Void whatever the gen* method does.
            /// </summary>
            public override global::A.A.tb StaticCall(global::A.A environment, string Function, BetterList<global::A.A.tb> args)
            {
                if (Function == ta.aax.nv())
                {
                    // The null test keeps GetType from running on a missing callback, which would
                    // throw NullReferenceException; a null callback is passed on as null. The
                    // Vector3 cast is an unbox, so args[1].value must be a boxed Vector3 exactly.
                    // The float goes through Convert.ToSingle, which accepts ints, doubles and
                    // numeric strings.
                    SOLVATOR.UnitGenerator.genScriptDevil((SOLVATOR.DevilInfo)args[0].value, (UnityEngine.Vector3)args[1].value, (System.Single)System.Convert.ToSingle(args[2].value), args[3].value == null ? null : (SOLVATOR.UnitGenerator.unitGeneratorDone)environment.aaz.A((global::B.o)args[3].value.GetType()).ConvertTo(environment, args[3].value, (global::B.o)typeof(SOLVATOR.UnitGenerator.unitGeneratorDone)));

                    return global::A.A.tb.Void;
                }
                else if (Function == ta.aax.nW())
                {
                    // Unit and VocationData are cast directly, so null passes through and any
                    // other type throws InvalidCastException.
                    SOLVATOR.UnitGenerator.genScriptPlayer((SOLVATOR.Unit)args[0].value, (SOLVATOR.VocationData)args[1].value, args[2].value == null ? null : (SOLVATOR.UnitGenerator.unitGeneratorDone)environment.aaz.A((global::B.o)args[2].value.GetType()).ConvertTo(environment, args[2].value, (global::B.o)typeof(SOLVATOR.UnitGenerator.unitGeneratorDone)));

                    return global::A.A.tb.Void;
                }
                else if (Function == ta.aax.nw())
                {
                    // Same argument layout as genScriptDevil, with a SpriteInfo first.
                    SOLVATOR.UnitGenerator.genScriptSprite((SOLVATOR.SpriteInfo)args[0].value, (UnityEngine.Vector3)args[1].value, (System.Single)System.Convert.ToSingle(args[2].value), args[3].value == null ? null : (SOLVATOR.UnitGenerator.unitGeneratorDone)environment.aaz.A((global::B.o)args[3].value.GetType()).ConvertTo(environment, args[3].value, (global::B.o)typeof(SOLVATOR.UnitGenerator.unitGeneratorDone)));

                    return global::A.A.tb.Void;
                }
                else if (Function == ta.aax.nX())
                {
                    // Convert.ToInt32 rounds 4.5 to 4 and 5.5 to 6. Convert.ToBoolean turns null
                    // into false and any nonzero number into true. The List<Unit> is passed as the
                    // caller's own reference, so changes genScriptUnit makes to it are visible to
                    // the caller.
                    SOLVATOR.UnitGenerator.genScriptUnit((System.Int32)System.Convert.ToInt32(args[0].value), (System.Int32)System.Convert.ToInt32(args[1].value), (UnityEngine.Vector3)args[2].value, (System.Single)System.Convert.ToSingle(args[3].value), (System.Boolean)System.Convert.ToBoolean(args[4].value), (System.Collections.Generic.List<SOLVATOR.Unit>)args[5].value, args[6].value == null ? null : (SOLVATOR.UnitGenerator.unitGeneratorDone)environment.aaz.A((global::B.o)args[6].value.GetType()).ConvertTo(environment, args[6].value, (global::B.o)typeof(SOLVATOR.UnitGenerator.unitGeneratorDone)));

                    return global::A.A.tb.Void;
                }

                return base.StaticCall(environment, Function, args);
            }

            /// <summary>
            /// HasInstance and Instance are read from MonoSingleton&lt;UnitGenerator&gt; on each
            /// request; what Instance returns when none exists is decided there.
            /// </summary>
            public override global::A.A.tb StaticValueGet(global::A.A environment, string ValueName)
            {
                if (ValueName == ta.aax.ID())
                {
                    global::A.A.tb result_1 = new global::A.A.tb();
                    result_1.type = (global::B.o)typeof(System.Boolean);
                    result_1.value = (System.Boolean)SOLVATOR.MonoSingleton<SOLVATOR.UnitGenerator>.HasInstance;

                    return result_1;
                }
                else if (ValueName == ta.aax.Id())
                {
                    global::A.A.tb result_2 = new global::A.A.tb();
                    result_2.type = (global::B.o)typeof(SOLVATOR.UnitGenerator);
                    result_2.value = (SOLVATOR.UnitGenerator)SOLVATOR.MonoSingleton<SOLVATOR.UnitGenerator>.Instance;

                    return result_2;
                }

                return base.StaticValueGet(environment, ValueName);
            }

            /// <summary>
            /// Six int arrays and m_cachedTransform are exposed. m_cachedTransform has no branch in
            /// MemberValueSet, so writes to it fall to the base class.
            /// </summary>
            public override global::A.A.tb MemberValueGet(global::A.A environment, object Member, string ValueName, bool UseValueType = false)
            {
                global::A.A.tb result;

                {
                    if (ValueName == ta.aax.Oa())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32[]);
                        result.value = (System.Int32[])((SOLVATOR.UnitGenerator)Member).CreateModelsRole1;
                        return result;
                    }
                    else if (ValueName == ta.aax.OB())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32[]);
                        result.value = (System.Int32[])((SOLVATOR.UnitGenerator)Member).CreateModelsRole2;
                        return result;
                    }
                    else if (ValueName == ta.aax.Ob())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32[]);
                        result.value = (System.Int32[])((SOLVATOR.UnitGenerator)Member).CreateModelsRole3;
                        return result;
                    }
                    else if (ValueName == ta.aax.OC())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32[]);
                        result.value = (System.Int32[])((SOLVATOR.UnitGenerator)Member).DefaultModelsRole1;
                        return result;
                    }
                    else if (ValueName == ta.aax.Oc())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32[]);
                        result.value = (System.Int32[])((SOLVATOR.UnitGenerator)Member).DefaultModelsRole2;
                        return result;
                    }
                    else if (ValueName == ta.aax.OD())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32[]);
                        result.value = (System.Int32[])((SOLVATOR.UnitGenerator)Member).DefaultModelsRole3;
                        return result;
                    }
                    else if (ValueName == ta.aax.IL())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(UnityEngine.Transform);
                        result.value = (UnityEngine.Transform)((SOLVATOR.UnitGenerator)Member).m_cachedTransform;
                        return result;
                    }
                }

                return base.MemberValueGet(environment, Member, ValueName, UseValueType);
            }

            /// <summary>
            /// Each branch is a direct cast: null is stored as null. Anything that is not an int[]
            /// throws InvalidCastException, including an object[] of numbers, since no element
            /// conversion happens.
            /// </summary>
            public override void MemberValueSet(global::A.A environment, object Member, string ValueName, object Value, bool UseValueType = false)
            {
                {
                    if (ValueName == ta.aax.Oa())
                    {
                        ((SOLVATOR.UnitGenerator)Member).CreateModelsRole1 = (System.Int32[])Value;

                        return;
                    }
                    else if (ValueName == ta.aax.OB())
                    {
                        ((SOLVATOR.UnitGenerator)Member).CreateModelsRole2 = (System.Int32[])Value;

                        return;
                    }
                    else if (ValueName == ta.aax.Ob())
                    {
                        ((SOLVATOR.UnitGenerator)Member).CreateModelsRole3 = (System.Int32[])Value;

                        return;
                    }
                    else if (ValueName == ta.aax.OC())
                    {
                        ((SOLVATOR.UnitGenerator)Member).DefaultModelsRole1 = (System.Int32[])Value;

                        return;
                    }
                    else if (ValueName == ta.aax.Oc())
                    {
                        ((SOLVATOR.UnitGenerator)Member).DefaultModelsRole2 = (System.Int32[])Value;

                        return;
                    }
                    else if (ValueName == ta.aax.OD())
                    {
                        ((SOLVATOR.UnitGenerator)Member).DefaultModelsRole3 = (System.Int32[])Value;

                        return;
                    }
                }

                // m_cachedTransform and any unknown names go to the base class with the original
                // Value.
                base.MemberValueSet(environment, Member, ValueName, Value, UseValueType);
            }
        }
    }
}
