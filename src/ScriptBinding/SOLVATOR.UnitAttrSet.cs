/*
 * Exposes SOLVATOR.UnitAttrSet to a dispatch layer that works by name. The outer binding fills its
 * inherited type, A, keyword and function members, and the nested UnitAttrSetFunctions does the
 * work. Each override compares the requested function or value name with strings returned by
 * ta.aax methods, runs the matching operation on the UnitAttrSet passed as Member, and wraps any
 * result in a new global::A.A.tb with its type and value fields set. Names that match no branch go
 * unchanged to the base class. Incoming numbers pass through System.Convert first, so fractions
 * are rounded and null becomes zero before UnitAttrSet sees them.
 */
namespace ScriptBinding
{
    /// <summary>
    /// Only the constructor and ConvertTo are overridden here; all name lookups live in the nested
    /// UnitAttrSetFunctions.
    /// </summary>
    public class UnitAttrSetBinding : a.S
    {
        public UnitAttrSetBinding() : base()
        {
            // A is set from type converted back to System.Type, so both members describe
            // UnitAttrSet and must be changed together.
            type = (global::B.o)typeof(SOLVATOR.UnitAttrSet);
            this.A = (System.Type)type;
            // The keyword comes from ta.aax.nb() rather than from a literal, like every name
            // matched in this file.
            keyword = ta.aax.nb();
            // The functions object is built with the same Type, so its base constructor also
            // targets UnitAttrSet.
            function = new global::ScriptBinding.UnitAttrSetBinding.UnitAttrSetFunctions((System.Type)type);
        }

        /// <summary>
        /// Ignores environment and targetType. The value is cast straight to UnitAttrSet, so null
        /// comes back as null and any other runtime type throws InvalidCastException. No conversion
        /// between attribute types happens here.
        /// </summary>
        public override System.Object ConvertTo(global::A.A environment, object value, global::B.o targetType)
        {
            return (SOLVATOR.UnitAttrSet)value;
        }

        /// <summary>
        /// Each override tests the incoming name against a fixed chain of ta.aax keys. The first
        /// equal key wins, and the chain ends in a call to the matching base method.
        /// </summary>
        public class UnitAttrSetFunctions : a.R
        {
            public UnitAttrSetFunctions(System.Type targetType) : base(targetType)
            {
            }

            /// <summary>
            /// args is not read, so whatever the caller passes, the result wraps a fresh
            /// UnitAttrSet from its parameterless constructor.
            /// </summary>
            public override global::A.A.tb New(global::A.A environment, BetterList<global::A.A.tb> args)
            {
                global::A.A.tb result = new global::A.A.tb();
                result.type = (global::B.o)typeof(SOLVATOR.UnitAttrSet);
                // A new object is made per call, so two New requests yield two separate
                // UnitAttrSet instances.
                result.value = new SOLVATOR.UnitAttrSet();

                return result;
            }

            /// <summary>
            /// Both handled names read args[0] and args[1] and expect at least two entries. The
            /// values are compared as plain objects, so they need not be UnitAttrSet instances.
            /// </summary>
            public override global::A.A.tb StaticCall(global::A.A environment, string Function, BetterList<global::A.A.tb> args)
            {
                if (Function == ta.aax.In())
                {
                    global::A.A.tb result_1 = new global::A.A.tb();
                    result_1.type = (global::B.o)typeof(System.Boolean);
                    // Object.Equals(a, b) returns true when both are null and false when only one
                    // is; otherwise it calls a.Equals(b). Null arguments therefore do not throw in
                    // this branch.
                    result_1.value = System.Object.Equals(args[0].value, args[1].value);

                    return result_1;
                }
                else if (Function == ta.aax.IO())
                {
                    global::A.A.tb result_2 = new global::A.A.tb();
                    result_2.type = (global::B.o)typeof(System.Boolean);
                    // Identity test: two distinct UnitAttrSet objects holding equal attributes
                    // give false here even if the branch above reports them equal.
                    result_2.value = System.Object.ReferenceEquals(args[0].value, args[1].value);

                    return result_2;
                }

                // Names other than the two above reach the base class with the same environment
                // and arguments.
                return base.StaticCall(environment, Function, args);
            }

            /// <summary>
            /// Member is cast to UnitAttrSet in every branch, so a null Member throws
            /// NullReferenceException on the call and a wrong type throws InvalidCastException.
            /// Branches that only act on Member return global::A.A.tb.Void; the rest wrap a return
            /// value. The integer parameters of addAttrPercent, getAttr, setAttr and zeroRange go
            /// through Convert.ToInt32, which rounds half to even: 12.5 becomes 12, 13.5 becomes
            /// 14, and the string "15" parses to 15.
            /// </summary>
            public override global::A.A.tb MemberCall(global::A.A environment, object Member, string Function, BetterList<global::A.A.tb> args, bool UseValueType = false)
            {
                // args[0].value is cast to UnitAttrSet, so it must be one or null; what addAttr
                // does with null is up to UnitAttrSet.
                if (Function == ta.aax.nC())
                {
                    ((SOLVATOR.UnitAttrSet)Member).addAttr((SOLVATOR.UnitAttrSet)args[0].value);

                    return global::A.A.tb.Void;
                }
                else if (Function == ta.aax.nc())
                {
                    ((SOLVATOR.UnitAttrSet)Member).addAttrPercent((SOLVATOR.UnitAttrSet)args[0].value, System.Convert.ToInt32(args[1].value));

                    // addAttrPercent above received its second argument through Convert.ToInt32,
                    // so a null in that position arrives as 0.
                    return global::A.A.tb.Void;
                }
                else if (Function == ta.aax.nD())
                {
                    global::A.A.tb result_1 = new global::A.A.tb();
                    result_1.type = (global::B.o)typeof(SOLVATOR.UnitAttrSet);
                    // The UnitAttrSet tag is fixed here. The value is exactly what clone()
                    // returns, so whether it shares state with Member depends on clone().
                    result_1.value = ((SOLVATOR.UnitAttrSet)Member).clone();

                    return result_1;
                }
                else if (Function == ta.aax.In())
                {
                    global::A.A.tb result_2 = new global::A.A.tb();
                    result_2.type = (global::B.o)typeof(System.Boolean);
                    // Shares the In() key with the static equality in StaticCall but behaves
                    // differently. Member is the left side, and a null Member throws instead of
                    // yielding false. Because args[0].value is typed object, the compiler binds
                    // Equals(object), which runs UnitAttrSet's override if it has one and
                    // Object.Equals otherwise.
                    result_2.value = ((SOLVATOR.UnitAttrSet)Member).Equals(args[0].value);

                    return result_2;
                }
                else if (Function == ta.aax.nd())
                {
                    global::A.A.tb result_3 = new global::A.A.tb();
                    result_3.type = (global::B.o)typeof(System.Int32);
                    // The argument is converted with Convert.ToInt32 first, so 2.6 asks getAttr
                    // for 3; the result is tagged System.Int32.
                    result_3.value = ((SOLVATOR.UnitAttrSet)Member).getAttr(System.Convert.ToInt32(args[0].value));

                    return result_3;
                }
                else if (Function == ta.aax.nE())
                {
                    ((SOLVATOR.UnitAttrSet)Member).setAttr(System.Convert.ToInt32(args[0].value), System.Convert.ToInt32(args[1].value));

                    // setAttr received both arguments through Convert.ToInt32, so a null in either
                    // position arrives as 0.
                    return global::A.A.tb.Void;
                }
                else if (Function == ta.aax.IP())
                {
                    global::A.A.tb result_4 = new global::A.A.tb();
                    result_4.type = (global::B.o)typeof(System.String);
                    // The text is whatever UnitAttrSet.ToString returns; without an override, that
                    // is the type's full name.
                    result_4.value = ((SOLVATOR.UnitAttrSet)Member).ToString();

                    return result_4;
                }
                else if (Function == ta.aax.ne())
                {
                    ((SOLVATOR.UnitAttrSet)Member).zero();

                    // zero() takes no arguments, so args is not read and may be empty for this
                    // name.
                    return global::A.A.tb.Void;
                }
                else if (Function == ta.aax.nF())
                {
                    ((SOLVATOR.UnitAttrSet)Member).zeroRange(System.Convert.ToInt32(args[0].value), System.Convert.ToInt32(args[1].value));

                    // zeroRange received both bounds through Convert.ToInt32. Their order and
                    // whether they are inclusive are defined by UnitAttrSet, not here.
                    return global::A.A.tb.Void;
                }

                // Unmatched names reach the base class with UseValueType forwarded; this override
                // never reads UseValueType itself.
                return base.MemberCall(environment, Member, Function, args, UseValueType);
            }

            /// <summary>
            /// Each branch boxes one member of Member into a new result, so the caller receives a
            /// snapshot: changing the UnitAttrSet afterwards does not alter a value already
            /// returned. Every result is tagged System.Int32 except hpPercent, which is tagged
            /// System.Single. A null Member throws NullReferenceException in whichever branch
            /// matches.
            /// </summary>
            public override global::A.A.tb MemberValueGet(global::A.A environment, object Member, string ValueName, bool UseValueType = false)
            {
                global::A.A.tb result;

                {
                    // The bare block only scopes the chain. String == compares ordinally and
                    // case-sensitively, and the first key equal to ValueName wins.
                    if (ValueName == ta.aax.nf())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        // avoidRate is the first key. A new key added here must also get a
                        // matching branch in MemberValueSet if it is to be writable by name.
                        result.value = ((SOLVATOR.UnitAttrSet)Member).avoidRate;
                        return result;
                    }
                    else if (ValueName == ta.aax.nG())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).breakDef;
                        return result;
                    }
                    else if (ValueName == ta.aax.ng())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).buffPercentAvoidRate;
                        return result;
                    }
                    else if (ValueName == ta.aax.nH())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).buffPercentCritRate;
                        return result;
                    }
                    else if (ValueName == ta.aax.nh())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).buffPercentHitRate;
                        return result;
                    }
                    else if (ValueName == ta.aax.nI())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).buffPercentHP;
                        return result;
                    }
                    else if (ValueName == ta.aax.ni())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).buffPercentPhyDam;
                        return result;
                    }
                    else if (ValueName == ta.aax.nJ())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).buffPercentPhyDef;
                        return result;
                    }
                    else if (ValueName == ta.aax.nj())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).burnDef;
                        return result;
                    }
                    else if (ValueName == ta.aax.nK())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).coldDef;
                        return result;
                    }
                    else if (ValueName == ta.aax.nk())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        // count has a getter branch but none in MemberValueSet, so assigning it is
                        // left to base.MemberValueSet.
                        result.value = ((SOLVATOR.UnitAttrSet)Member).count;
                        return result;
                    }
                    else if (ValueName == ta.aax.nL())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).critDam;
                        return result;
                    }
                    else if (ValueName == ta.aax.nl())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).critExtraDam;
                        return result;
                    }
                    else if (ValueName == ta.aax.nM())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).critRate;
                        return result;
                    }
                    else if (ValueName == ta.aax.nm())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        // curHP and maxHP are separate reads; nothing in this getter relates one
                        // to the other.
                        result.value = ((SOLVATOR.UnitAttrSet)Member).curHP;
                        return result;
                    }
                    else if (ValueName == ta.aax.nN())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).curRage;
                        return result;
                    }
                    else if (ValueName == ta.aax.nn())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).dizziDef;
                        return result;
                    }
                    else if (ValueName == ta.aax.nO())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).fuck;
                        return result;
                    }
                    else if (ValueName == ta.aax.no())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).fuckDef;
                        return result;
                    }
                    else if (ValueName == ta.aax.nP())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).hitRate;
                        return result;
                    }
                    else if (ValueName == ta.aax.np())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Single);
                        // This is the only Single-typed value in the chain. Like count, it has no
                        // setter branch, so writes to hpPercent go to the base class.
                        result.value = ((SOLVATOR.UnitAttrSet)Member).hpPercent;
                        return result;
                    }
                    else if (ValueName == ta.aax.nQ())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).level;
                        return result;
                    }
                    else if (ValueName == ta.aax.nq())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).lightDef;
                        return result;
                    }
                    else if (ValueName == ta.aax.nR())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).maxHP;
                        return result;
                    }
                    else if (ValueName == ta.aax.nr())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).maxRage;
                        return result;
                    }
                    else if (ValueName == ta.aax.nS())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).moveSpeed;
                        return result;
                    }
                    else if (ValueName == ta.aax.ns())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).phyDam;
                        return result;
                    }
                    else if (ValueName == ta.aax.nT())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).phyDef;
                        return result;
                    }
                    else if (ValueName == ta.aax.nt())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        // rage and curRage are separate members read independently; the same holds
                        // for maxRage above.
                        result.value = ((SOLVATOR.UnitAttrSet)Member).rage;
                        return result;
                    }
                    else if (ValueName == ta.aax.nU())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).reflection;
                        return result;
                    }
                    else if (ValueName == ta.aax.nu())
                    {
                        result = new global::A.A.tb();

                        result.type = (global::B.o)typeof(System.Int32);
                        result.value = ((SOLVATOR.UnitAttrSet)Member).stoneDef;
                        return result;
                    }
                }

                // Reached for names with no branch above, such as a misspelt name; the original
                // arguments are forwarded.
                return base.MemberValueGet(environment, Member, ValueName, UseValueType);
            }

            /// <summary>
            /// Every branch converts Value with Convert.ToInt32 before storing it. Null becomes 0;
            /// 7.5 becomes 8 and 6.5 becomes 6 (half to even); "12" parses to 12. A non-numeric
            /// string throws FormatException, and anything outside the Int32 range throws
            /// OverflowException. A null Member throws NullReferenceException on assignment.
            /// </summary>
            public override void MemberValueSet(global::A.A environment, object Member, string ValueName, object Value, bool UseValueType = false)
            {
                {
                    // Keys are tested in the same order as in MemberValueGet, so a name that reads
                    // a member also writes that same member. The exceptions are count and
                    // hpPercent, which have no branch here.
                    if (ValueName == ta.aax.nf())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).avoidRate = System.Convert.ToInt32(Value);

                        // Returning right after the assignment keeps the base setter from also
                        // handling the name.
                        return;
                    }
                    else if (ValueName == ta.aax.nG())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).breakDef = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.ng())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).buffPercentAvoidRate = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nH())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).buffPercentCritRate = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nh())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).buffPercentHitRate = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nI())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).buffPercentHP = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.ni())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).buffPercentPhyDam = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nJ())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).buffPercentPhyDef = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nj())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).burnDef = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nK())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).coldDef = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nL())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).critDam = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nl())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).critExtraDam = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nM())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).critRate = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nm())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).curHP = System.Convert.ToInt32(Value);

                        // curHP is stored as converted; this setter applies no bound from maxHP or
                        // from zero.
                        return;
                    }
                    else if (ValueName == ta.aax.nN())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).curRage = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nn())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).dizziDef = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nO())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).fuck = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.no())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).fuckDef = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nP())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).hitRate = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nQ())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).level = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nq())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).lightDef = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nR())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).maxHP = System.Convert.ToInt32(Value);

                        // Changing maxHP here leaves curHP as it was; this branch touches no other
                        // member.
                        return;
                    }
                    else if (ValueName == ta.aax.nr())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).maxRage = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nS())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).moveSpeed = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.ns())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).phyDam = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nT())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).phyDef = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nt())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).rage = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nU())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).reflection = System.Convert.ToInt32(Value);

                        return;
                    }
                    else if (ValueName == ta.aax.nu())
                    {
                        ((SOLVATOR.UnitAttrSet)Member).stoneDef = System.Convert.ToInt32(Value);

                        return;
                    }
                }

                // Names without a branch, including count and hpPercent, reach the base class with
                // the unconverted Value.
                base.MemberValueSet(environment, Member, ValueName, Value, UseValueType);
            }
        }
    }
}
