/*
 * Exposes SOLVATOR.Unit to access by member name. Q fills the fields inherited from global::a.S
 * with the Unit type and a nested uu instance. uu handles construction, static reads and writes,
 * and instance reads and writes by comparing the requested name against strings returned by ta.aax
 * accessor methods. Each read builds a fresh global::A.A.tb holding the member's declared type and
 * its current value, and each write converts the incoming object to the member's type and assigns
 * it directly. Any name that matches no branch is passed unchanged to the global::a.R base method,
 * so the base decides every case not listed here.
 */
namespace b
{
    /// <summary>
    /// Converter for SOLVATOR.Unit. The constructor fills the inherited fields, and ConvertTo only
    /// casts values back to Unit.
    /// </summary>
    public class Q : global::a.S
    {
        public Q()
        {
            // type and A get the same Type object, so the two always agree for this converter.
            type = typeof(SOLVATOR.Unit);

            A = type;
            // lO here and lo, used in uu's static members, are different accessor methods that
            // differ only in letter case, so keep them apart when editing.
            keyword = ta.aax.lO();

            // function is built from the same Type object, so the dispatcher and the fields above
            // always describe the same type.
            function = new uu(type);
        }

        /// <summary>
        /// Ignores context and targetType and performs only a runtime cast. A value whose runtime
        /// type is not SOLVATOR.Unit or derived from it makes the cast throw InvalidCastException,
        /// so nothing is converted from other types here.
        /// </summary>
        public override object ConvertTo(global::A.A context, object value, global::B.o targetType)
        {
            return (SOLVATOR.Unit)value;
        }

        /// <summary>
        /// Dispatcher for the members of Unit. Every override tests the name against ta.aax
        /// accessor results from top to bottom, the first equal string wins, and the base
        /// global::a.R call is the fallback. String == is ordinal and case-sensitive, so a name
        /// that differs only in letter case falls through to the base. Because the chain is linear,
        /// a name near the end costs one accessor call and one comparison for every branch before
        /// it.
        /// </summary>
        public class uu : global::a.R
        {
            /// <summary>
            /// Passes targetType to the base and keeps nothing itself.
            /// </summary>
            public uu(System.Type targetType) : base(targetType)
            {
            }

            /// <summary>
            /// Never reads args, so a call with three arguments returns the same result as a call
            /// with none. The result always wraps a Unit built by its parameterless constructor,
            /// and its type is fixed to Unit rather than taken from the constructor's targetType.
            /// </summary>
            public override global::A.A.tb New(global::A.A context, BetterList<global::A.A.tb> args)
            {
                var e = new global::A.A.tb();

                e.type = typeof(SOLVATOR.Unit);
                e.value = new SOLVATOR.Unit();

                return e;
            }

            /// <summary>
            /// Serves exactly two static members, read from Unit's static fields at the time of the
            /// call. The float or bool is boxed when stored in e.value, so the result is a
            /// snapshot, and a later change to the static field does not alter a tb returned
            /// earlier.
            /// </summary>
            public override global::A.A.tb StaticValueGet(global::A.A context, string memberName)
            {
                global::A.A.tb e;

                // Uses lo, not the lO that Q's constructor uses for keyword.
                if (memberName == ta.aax.lo())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = SOLVATOR.Unit.ComboValidGap;

                    return e;
                }

                if (memberName == ta.aax.lP())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = SOLVATOR.Unit.s_aiPauseAllUnits;

                    return e;
                }

                // Any other name goes to the base. A null memberName compares unequal to every
                // non-null accessor string, so it also ends up here.
                return base.StaticValueGet(context, memberName);
            }

            /// <summary>
            /// Mirrors StaticValueGet for the same two names. System.Convert accepts any
            /// IConvertible, so a boxed int 2 and the string "2.5" both become floats. A null value
            /// becomes 0 or false instead of throwing, while a string that cannot be parsed throws
            /// FormatException. Strings are parsed with the current culture.
            /// </summary>
            public override void StaticValueSet(global::A.A context, string memberName, object value)
            {
                if (memberName == ta.aax.lo())
                {
                    // Example: a boxed double 0.3 stores 0.3f, a boxed true stores 1f, and a boxed
                    // int 7 stores 7f. A value outside the float range throws OverflowException.
                    SOLVATOR.Unit.ComboValidGap = System.Convert.ToSingle(value);
                    return;
                }

                if (memberName == ta.aax.lP())
                {
                    // Numbers map by a zero test, so 0 gives false and 5 gives true. Strings are
                    // accepted only when they read "True" or "False" in any letter case, so the
                    // string "1" throws FormatException.
                    SOLVATOR.Unit.s_aiPauseAllUnits = System.Convert.ToBoolean(value);
                    return;
                }

                // A write to any other static name is handled by the base.
                base.StaticValueSet(context, memberName, value);
            }

            /// <summary>
            /// Each branch casts target to Unit only after its name has matched. An unmatched name
            /// therefore reaches the base with target uncast, while a matched name with a target
            /// that is not a Unit throws InvalidCastException. e.type always comes from the
            /// member's declaration, so a reference member holding null yields a null value with
            /// its type still set. flag is used only when forwarding to the base.
            /// </summary>
            public override global::A.A.tb MemberValueGet(global::A.A context, object target, string memberName, bool flag = false)
            {
                global::A.A.tb e;

                if (memberName == ta.aax.md())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    // Value-type members are boxed when stored in e.value, so every result is a
                    // copy taken at the moment of the call.
                    e.value = ((SOLVATOR.Unit)target).AIEnable;

                    return e;
                }

                if (memberName == ta.aax.mE())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).AIListenAllDamage;

                    return e;
                }

                if (memberName == ta.aax.me())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).AIRadius;

                    return e;
                }

                if (memberName == ta.aax.mF())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).AIUpdateRate;

                    return e;
                }

                if (memberName == ta.aax.mf())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.Vector3);
                    // UnityEngine.Vector3 is a struct, so the boxed result is a copy, and changing
                    // it leaves the unit unchanged. MemberValueSet has no branch for this name or
                    // for BoundSizeScaled, so both are readable only at this level.
                    e.value = ((SOLVATOR.Unit)target).BoundSize;

                    return e;
                }

                if (memberName == ta.aax.mG())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.Vector3);
                    e.value = ((SOLVATOR.Unit)target).BoundSizeScaled;

                    return e;
                }

                if (memberName == ta.aax.mg())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.UnitState);
                    // BuffStateSet is reported as SOLVATOR.UnitState, as declared on Unit. This
                    // name has no setter branch.
                    e.value = ((SOLVATOR.Unit)target).BuffStateSet;

                    return e;
                }

                if (memberName == ta.aax.mH())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.Color);
                    // CampColor is a boxed copy of a Color struct and has no setter branch here.
                    // TypeColor near the end of this method behaves the same way.
                    e.value = ((SOLVATOR.Unit)target).CampColor;

                    return e;
                }

                if (memberName == ta.aax.mh())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).CurAngularSpeed;

                    return e;
                }

                if (memberName == ta.aax.mI())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).CurMoveSpeed;

                    return e;
                }

                if (memberName == ta.aax.mi())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    // mi differs from mI above only in letter case. mI has a setter branch and mi
                    // does not, so a write using the mi name reaches the base.
                    e.value = ((SOLVATOR.Unit)target).CurMoveSpeedScale;

                    return e;
                }

                if (memberName == ta.aax.mJ())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).EnableAnimator;

                    return e;
                }

                if (memberName == ta.aax.mj())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).EnableParticles;

                    return e;
                }

                if (memberName == ta.aax.mK())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).EnableRenders;

                    return e;
                }

                if (memberName == ta.aax.mk())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.UnitAttrSet);
                    // FinalAttrSet is readable only. No MemberValueSet branch uses mk.
                    e.value = ((SOLVATOR.Unit)target).FinalAttrSet;

                    return e;
                }

                if (memberName == ta.aax.mL())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.SkillIndex);
                    e.value = ((SOLVATOR.Unit)target).GhostBySkill;

                    return e;
                }

                if (memberName == ta.aax.ml())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).GhostEnable;

                    return e;
                }

                if (memberName == ta.aax.mM())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    // Height is readable only. A write with this name falls through to the base.
                    e.value = ((SOLVATOR.Unit)target).Height;

                    return e;
                }

                if (memberName == ta.aax.mm())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    // IsAttacker and every Is* flag from here down to IsWood have no branch in
                    // MemberValueSet. They can be read, and any write using these names is left to
                    // the base.
                    e.value = ((SOLVATOR.Unit)target).IsAttacker;

                    return e;
                }

                if (memberName == ta.aax.mN())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsBoss;

                    return e;
                }

                if (memberName == ta.aax.mn())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsCanAttack;

                    return e;
                }

                if (memberName == ta.aax.mO())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsCanAttacked;

                    return e;
                }

                if (memberName == ta.aax.mo())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsCanAttackLock;

                    return e;
                }

                if (memberName == ta.aax.mP())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsCaptain;

                    return e;
                }

                if (memberName == ta.aax.mp())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsClone;

                    return e;
                }

                if (memberName == ta.aax.mQ())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsDie;

                    return e;
                }

                if (memberName == ta.aax.mq())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsDizzi;

                    return e;
                }

                if (memberName == ta.aax.mR())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsFlesh;

                    return e;
                }

                if (memberName == ta.aax.mr())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsGold;

                    return e;
                }

                if (memberName == ta.aax.mS())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsHero;

                    return e;
                }

                if (memberName == ta.aax.ms())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsHitBacking;

                    return e;
                }

                if (memberName == ta.aax.mT())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsInvincible;

                    return e;
                }

                if (memberName == ta.aax.mt())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsMachine;

                    return e;
                }

                if (memberName == ta.aax.mU())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsNavMoving;

                    return e;
                }

                if (memberName == ta.aax.mu())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsOrgan;

                    return e;
                }

                if (memberName == ta.aax.mV())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsRage;

                    return e;
                }

                if (memberName == ta.aax.mv())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsReflection;

                    return e;
                }

                if (memberName == ta.aax.mW())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsRigidBody;

                    return e;
                }

                if (memberName == ta.aax.mw())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsStone;

                    return e;
                }

                if (memberName == ta.aax.mX())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsStoneInv;

                    return e;
                }

                if (memberName == ta.aax.mx())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsStrong;

                    return e;
                }

                if (memberName == ta.aax.mY())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).IsWood;

                    return e;
                }

                if (memberName == ta.aax.my())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(object);
                    // The member is declared as object, so e.type is typeof(object) whatever the
                    // stored value's runtime type is. The matching setter stores value with no
                    // conversion.
                    e.value = ((SOLVATOR.Unit)target).m_aiInstance;

                    return e;
                }

                if (memberName == ta.aax.mZ())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.Unit.AI_IsAttacker);
                    // Returns the delegate instance itself, which may be null. The type is the
                    // delegate type nested in Unit.
                    e.value = ((SOLVATOR.Unit)target).m_aiIsAttacker;

                    return e;
                }

                if (memberName == ta.aax.mz())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.DamageMng.OnUnitDamageResultFun);
                    // Same pattern as above, with the delegate type nested in SOLVATOR.DamageMng.
                    e.value = ((SOLVATOR.Unit)target).m_aiOnUnitDamaged;

                    return e;
                }

                if (memberName == ta.aax.NA())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.Unit.AI_Update);
                    e.value = ((SOLVATOR.Unit)target).m_aiUpdate;

                    return e;
                }

                if (memberName == ta.aax.Na())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.Animator);
                    // The Animator reference is returned directly. The matching setter assigns
                    // with a plain cast.
                    e.value = ((SOLVATOR.Unit)target).m_animator;

                    return e;
                }

                if (memberName == ta.aax.NB())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.UnitArmorType);
                    e.value = ((SOLVATOR.Unit)target).m_armorType;

                    return e;
                }

                if (memberName == ta.aax.IL())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.Transform);
                    // m_cachedTransform can be read but has no setter branch.
                    e.value = ((SOLVATOR.Unit)target).m_cachedTransform;

                    return e;
                }

                if (memberName == ta.aax.Nb())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).m_cameraCheckHit;

                    return e;
                }

                if (memberName == ta.aax.NC())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraDis;

                    return e;
                }

                if (memberName == ta.aax.Nc())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraDisMax;

                    return e;
                }

                if (memberName == ta.aax.ND())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraDisMin;

                    return e;
                }

                if (memberName == ta.aax.Nd())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).m_cameraFollowBack;

                    return e;
                }

                if (memberName == ta.aax.NE())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraFollowBackDis;

                    return e;
                }

                if (memberName == ta.aax.Ne())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraFollowBackPitch;

                    return e;
                }

                if (memberName == ta.aax.NF())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraFollowBackYaw;

                    return e;
                }

                if (memberName == ta.aax.Nf())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.LookAtPos);
                    // The enum value is boxed with its enum type. The setter expects the reverse
                    // direction as a boxed int, not as this enum.
                    e.value = ((SOLVATOR.Unit)target).m_cameraLookAtPos;

                    return e;
                }

                if (memberName == ta.aax.NG())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraPitch;

                    return e;
                }

                if (memberName == ta.aax.Ng())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraPitchMax;

                    return e;
                }

                if (memberName == ta.aax.NH())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraPitchMin;

                    return e;
                }

                if (memberName == ta.aax.Nh())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraSmoothTime;

                    return e;
                }

                if (memberName == ta.aax.NI())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_cameraYaw;

                    return e;
                }

                if (memberName == ta.aax.Ni())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.CampType);
                    e.value = ((SOLVATOR.Unit)target).m_campType;

                    return e;
                }

                if (memberName == ta.aax.NJ())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.CampType);
                    // Reported with the same type as m_campType above. m_campType is writable
                    // below, but this member is not.
                    e.value = ((SOLVATOR.Unit)target).m_canAttackCampTypeSet;

                    return e;
                }

                if (memberName == ta.aax.Nj())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_createTime;

                    return e;
                }

                if (memberName == ta.aax.NK())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(object);
                    e.value = ((SOLVATOR.Unit)target).m_customData;

                    return e;
                }

                if (memberName == ta.aax.Nk())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(string);
                    e.value = ((SOLVATOR.Unit)target).m_dieEffect;

                    return e;
                }

                if (memberName == ta.aax.NL())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).m_dieHide;

                    return e;
                }

                if (memberName == ta.aax.Nl())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(string);
                    e.value = ((SOLVATOR.Unit)target).m_dieSE;

                    return e;
                }

                if (memberName == ta.aax.NM())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(System.Collections.Generic.Dictionary<int, SOLVATOR.UnitDropGroup>);
                    // Dictionary is a reference type, so the caller receives the unit's own
                    // instance, not a copy. Adding or removing entries through the result changes
                    // the unit's drop groups.
                    e.value = ((SOLVATOR.Unit)target).m_dropGroups;

                    return e;
                }

                if (memberName == ta.aax.Nm())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_fixHeight;

                    return e;
                }

                if (memberName == ta.aax.NN())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_followDis;

                    return e;
                }

                if (memberName == ta.aax.Nn())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.Unit);
                    // The result may hold a null reference, and e.type still reads Unit in that
                    // case.
                    e.value = ((SOLVATOR.Unit)target).m_followTarget;

                    return e;
                }

                if (memberName == ta.aax.NO())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(string);
                    e.value = ((SOLVATOR.Unit)target).m_guiPhoto;

                    return e;
                }

                if (memberName == ta.aax.No())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).m_guiShowHP;

                    return e;
                }

                if (memberName == ta.aax.NP())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).m_guiShowName;

                    return e;
                }

                if (memberName == ta.aax.jh())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(string);
                    e.value = ((SOLVATOR.Unit)target).m_hitEffect;

                    return e;
                }

                if (memberName == ta.aax.jI())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(string);
                    e.value = ((SOLVATOR.Unit)target).m_hitSE;

                    return e;
                }

                if (memberName == ta.aax.Np())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(int);
                    // The int is boxed as int. A caller that converts it to float before passing
                    // it back still works, because the setter uses Convert.ToInt32.
                    e.value = ((SOLVATOR.Unit)target).m_minUpdateDis;

                    return e;
                }

                if (memberName == ta.aax.NQ())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(string);
                    e.value = ((SOLVATOR.Unit)target).m_moveFootEffect;

                    return e;
                }

                if (memberName == ta.aax.Nq())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(string);
                    e.value = ((SOLVATOR.Unit)target).m_moveFootSE;

                    return e;
                }

                if (memberName == ta.aax.NR())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.NavMeshAgent);
                    // The component reference is returned as stored. The setter replaces it only
                    // through a plain cast.
                    e.value = ((SOLVATOR.Unit)target).m_navMeshAgent;

                    return e;
                }

                if (memberName == ta.aax.Nr())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_originalAngularSP;

                    return e;
                }

                if (memberName == ta.aax.NS())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).m_originalMoveSP;

                    return e;
                }

                if (memberName == ta.aax.Ns())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.VocationData);
                    e.value = ((SOLVATOR.Unit)target).m_playerData;

                    return e;
                }

                if (memberName == ta.aax.NT())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(int);
                    e.value = ((SOLVATOR.Unit)target).m_scriptIndex;

                    return e;
                }

                if (memberName == ta.aax.Nt())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.ShadowType);
                    e.value = ((SOLVATOR.Unit)target).m_shadowType;

                    return e;
                }

                if (memberName == ta.aax.NU())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(string);
                    e.value = ((SOLVATOR.Unit)target).m_title;

                    return e;
                }

                if (memberName == ta.aax.Nu())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.UnitType);
                    e.value = ((SOLVATOR.Unit)target).m_unitType;

                    return e;
                }

                if (memberName == ta.aax.NV())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(SOLVATOR.UnitWeaponType);
                    e.value = ((SOLVATOR.Unit)target).m_weaponType;

                    return e;
                }

                if (memberName == ta.aax.Nv())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(int);
                    // NavAvoidancePriority is read as an int. Its setter below converts with
                    // Convert.ToInt32.
                    e.value = ((SOLVATOR.Unit)target).NavAvoidancePriority;

                    return e;
                }

                if (memberName == ta.aax.NW())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.ObstacleAvoidanceType);
                    e.value = ((SOLVATOR.Unit)target).NavAvoidanceType;

                    return e;
                }

                if (memberName == ta.aax.Nw())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).NavEnable;

                    return e;
                }

                if (memberName == ta.aax.NX())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.NavMeshObstacle);
                    // NavObstacle is readable only. The setter branch for nB writes
                    // NavObstacleSize instead, and no getter branch here serves nB.
                    e.value = ((SOLVATOR.Unit)target).NavObstacle;

                    return e;
                }

                if (memberName == ta.aax.Nx())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).NavRadius;

                    return e;
                }

                if (memberName == ta.aax.NY())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).Radius;

                    return e;
                }

                if (memberName == ta.aax.Ny())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    // Radius, RadiusForward and RadiusForwardFight are all readable only at this
                    // level.
                    e.value = ((SOLVATOR.Unit)target).RadiusForward;

                    return e;
                }

                if (memberName == ta.aax.NZ())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(float);
                    e.value = ((SOLVATOR.Unit)target).RadiusForwardFight;

                    return e;
                }

                if (memberName == ta.aax.Nz())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.SkinnedMeshRenderer);
                    e.value = ((SOLVATOR.Unit)target).SMRender;

                    return e;
                }

                if (memberName == ta.aax.nA())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(bool);
                    e.value = ((SOLVATOR.Unit)target).TriggerEnable;

                    return e;
                }

                if (memberName == ta.aax.na())
                {
                    e = new global::A.A.tb();

                    e.type = typeof(UnityEngine.Color);
                    e.value = ((SOLVATOR.Unit)target).TypeColor;

                    return e;
                }

                // Every name not listed above, including setter-only nB, is resolved by the base.
                return base.MemberValueGet(context, target, memberName, flag);
            }

            /// <summary>
            /// Each branch converts value in one of three ways. Numeric and bool members use
            /// System.Convert, enum members use an unboxing cast through int, and reference and
            /// struct members use a plain cast. Only the three delegate members go through the
            /// context lookup. After a match the method returns at once, so a single call assigns
            /// at most one member here. The target cast happens inside the matched branch, as in
            /// MemberValueGet.
            /// </summary>
            public override void MemberValueSet(global::A.A context, object target, string memberName, object value, bool flag = false)
            {
                // Convert.ToBoolean gives 0 → false and any other number → true, and a null value
                // gives false.
                if (memberName == ta.aax.md())
                {
                    ((SOLVATOR.Unit)target).AIEnable = System.Convert.ToBoolean(value);

                    return;
                }

                if (memberName == ta.aax.mE())
                {
                    ((SOLVATOR.Unit)target).AIListenAllDamage = System.Convert.ToBoolean(value);

                    return;
                }

                // Example: a boxed int 12 stores 12f, and a null value stores 0f rather than
                // throwing.
                if (memberName == ta.aax.me())
                {
                    ((SOLVATOR.Unit)target).AIRadius = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.mF())
                {
                    ((SOLVATOR.Unit)target).AIUpdateRate = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.mh())
                {
                    ((SOLVATOR.Unit)target).CurAngularSpeed = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.mI())
                {
                    ((SOLVATOR.Unit)target).CurMoveSpeed = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.mJ())
                {
                    ((SOLVATOR.Unit)target).EnableAnimator = System.Convert.ToBoolean(value);

                    return;
                }

                if (memberName == ta.aax.mj())
                {
                    ((SOLVATOR.Unit)target).EnableParticles = System.Convert.ToBoolean(value);

                    return;
                }

                if (memberName == ta.aax.mK())
                {
                    ((SOLVATOR.Unit)target).EnableRenders = System.Convert.ToBoolean(value);

                    return;
                }

                // (int)value is an unboxing, not a numeric conversion. The object must hold an
                // int, or an enum whose underlying type is int, which the runtime also accepts. A
                // boxed long, short or double throws InvalidCastException, and null throws
                // NullReferenceException. So 3 boxed as int stores SkillIndex 3, while 3L fails.
                if (memberName == ta.aax.mL())
                {
                    ((SOLVATOR.Unit)target).GhostBySkill = (SOLVATOR.SkillIndex)(int)value;

                    return;
                }

                if (memberName == ta.aax.ml())
                {
                    ((SOLVATOR.Unit)target).GhostEnable = System.Convert.ToBoolean(value);

                    return;
                }

                // Stored exactly as passed, with no type check, so any object or null is accepted.
                if (memberName == ta.aax.my())
                {
                    ((SOLVATOR.Unit)target).m_aiInstance = value;

                    return;
                }

                // A null value is kept as null without a lookup, since value.GetType() would throw
                // on null. Otherwise ConvertTo is called on the object that context.aaz.A returns
                // for the value's runtime type, asking for AI_IsAttacker. If the result is not
                // that delegate type, the cast throws InvalidCastException.
                if (memberName == ta.aax.mZ())
                {
                    ((SOLVATOR.Unit)target).m_aiIsAttacker = value == null ? null : (SOLVATOR.Unit.AI_IsAttacker)context.aaz.A(value.GetType()).ConvertTo(context, value, typeof(SOLVATOR.Unit.AI_IsAttacker));

                    return;
                }

                // Same null check and lookup pattern, converting to
                // DamageMng.OnUnitDamageResultFun.
                if (memberName == ta.aax.mz())
                {
                    ((SOLVATOR.Unit)target).m_aiOnUnitDamaged = value == null ? null : (SOLVATOR.DamageMng.OnUnitDamageResultFun)context.aaz.A(value.GetType()).ConvertTo(context, value, typeof(SOLVATOR.DamageMng.OnUnitDamageResultFun));

                    return;
                }

                // Same pattern again, converting to AI_Update.
                if (memberName == ta.aax.NA())
                {
                    ((SOLVATOR.Unit)target).m_aiUpdate = value == null ? null : (SOLVATOR.Unit.AI_Update)context.aaz.A(value.GetType()).ConvertTo(context, value, typeof(SOLVATOR.Unit.AI_Update));

                    return;
                }

                // A plain reference cast, so null is stored as null and an object of another type
                // throws InvalidCastException.
                if (memberName == ta.aax.Na())
                {
                    ((SOLVATOR.Unit)target).m_animator = (UnityEngine.Animator)value;

                    return;
                }

                // Same unboxing rule as GhostBySkill: only a boxed int, or an int-based enum, is
                // accepted.
                if (memberName == ta.aax.NB())
                {
                    ((SOLVATOR.Unit)target).m_armorType = (SOLVATOR.UnitArmorType)(int)value;

                    return;
                }

                if (memberName == ta.aax.Nb())
                {
                    ((SOLVATOR.Unit)target).m_cameraCheckHit = System.Convert.ToBoolean(value);

                    return;
                }

                // Example: an int 10 becomes 10f, and the string "4.5" becomes 4.5f under a
                // culture whose decimal separator is a dot. Under a culture that uses a comma,
                // "4.5" is read differently, so pass numbers rather than strings.
                if (memberName == ta.aax.NC())
                {
                    ((SOLVATOR.Unit)target).m_cameraDis = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.Nc())
                {
                    ((SOLVATOR.Unit)target).m_cameraDisMax = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.ND())
                {
                    ((SOLVATOR.Unit)target).m_cameraDisMin = System.Convert.ToSingle(value);

                    return;
                }

                // Same bool rules as AIEnable: a numeric zero gives false, and any other number
                // gives true.
                if (memberName == ta.aax.Nd())
                {
                    ((SOLVATOR.Unit)target).m_cameraFollowBack = System.Convert.ToBoolean(value);

                    return;
                }

                if (memberName == ta.aax.NE())
                {
                    ((SOLVATOR.Unit)target).m_cameraFollowBackDis = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.Ne())
                {
                    ((SOLVATOR.Unit)target).m_cameraFollowBackPitch = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.NF())
                {
                    ((SOLVATOR.Unit)target).m_cameraFollowBackYaw = System.Convert.ToSingle(value);

                    return;
                }

                // LookAtPos must arrive as a boxed int. The boxed LookAtPos that MemberValueGet
                // returns also passes only if LookAtPos is int-based.
                if (memberName == ta.aax.Nf())
                {
                    ((SOLVATOR.Unit)target).m_cameraLookAtPos = (SOLVATOR.LookAtPos)(int)value;

                    return;
                }

                if (memberName == ta.aax.NG())
                {
                    ((SOLVATOR.Unit)target).m_cameraPitch = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.Ng())
                {
                    ((SOLVATOR.Unit)target).m_cameraPitchMax = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.NH())
                {
                    ((SOLVATOR.Unit)target).m_cameraPitchMin = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.Nh())
                {
                    ((SOLVATOR.Unit)target).m_cameraSmoothTime = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.NI())
                {
                    ((SOLVATOR.Unit)target).m_cameraYaw = System.Convert.ToSingle(value);

                    return;
                }

                // Only m_campType is writable. m_canAttackCampTypeSet, read with NJ, has no branch
                // here.
                if (memberName == ta.aax.Ni())
                {
                    ((SOLVATOR.Unit)target).m_campType = (SOLVATOR.CampType)(int)value;

                    return;
                }

                // Convert.ToSingle accepts a double such as a stored time value and narrows it to
                // float, which can lose precision for large values.
                if (memberName == ta.aax.Nj())
                {
                    ((SOLVATOR.Unit)target).m_createTime = System.Convert.ToSingle(value);

                    return;
                }

                // Stored as passed, like m_aiInstance, with no conversion or check.
                if (memberName == ta.aax.NK())
                {
                    ((SOLVATOR.Unit)target).m_customData = value;

                    return;
                }

                // (string)value accepts null and real strings only. A number such as 5 throws
                // InvalidCastException rather than becoming "5", unlike the Convert-based
                // branches.
                if (memberName == ta.aax.Nk())
                {
                    ((SOLVATOR.Unit)target).m_dieEffect = (string)value;

                    return;
                }

                if (memberName == ta.aax.NL())
                {
                    ((SOLVATOR.Unit)target).m_dieHide = System.Convert.ToBoolean(value);

                    return;
                }

                if (memberName == ta.aax.Nl())
                {
                    ((SOLVATOR.Unit)target).m_dieSE = (string)value;

                    return;
                }

                // Stores the caller's dictionary reference as it is, so later changes the caller
                // makes to that dictionary are seen by the unit. A different dictionary type
                // throws InvalidCastException.
                if (memberName == ta.aax.NM())
                {
                    ((SOLVATOR.Unit)target).m_dropGroups = (System.Collections.Generic.Dictionary<int, SOLVATOR.UnitDropGroup>)value;

                    return;
                }

                if (memberName == ta.aax.Nm())
                {
                    ((SOLVATOR.Unit)target).m_fixHeight = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.NN())
                {
                    ((SOLVATOR.Unit)target).m_followDis = System.Convert.ToSingle(value);

                    return;
                }

                // Any Unit or null is accepted, including the target itself, since no check
                // follows the cast.
                if (memberName == ta.aax.Nn())
                {
                    ((SOLVATOR.Unit)target).m_followTarget = (SOLVATOR.Unit)value;

                    return;
                }

                if (memberName == ta.aax.NO())
                {
                    ((SOLVATOR.Unit)target).m_guiPhoto = (string)value;

                    return;
                }

                if (memberName == ta.aax.No())
                {
                    ((SOLVATOR.Unit)target).m_guiShowHP = System.Convert.ToBoolean(value);

                    return;
                }

                if (memberName == ta.aax.NP())
                {
                    ((SOLVATOR.Unit)target).m_guiShowName = System.Convert.ToBoolean(value);

                    return;
                }

                if (memberName == ta.aax.jh())
                {
                    ((SOLVATOR.Unit)target).m_hitEffect = (string)value;

                    return;
                }

                if (memberName == ta.aax.jI())
                {
                    ((SOLVATOR.Unit)target).m_hitSE = (string)value;

                    return;
                }

                // Convert.ToInt32 rounds a fractional value to the nearest even integer, so 2.5
                // gives 2 and 3.5 gives 4. A value outside the int range throws OverflowException.
                if (memberName == ta.aax.Np())
                {
                    ((SOLVATOR.Unit)target).m_minUpdateDis = System.Convert.ToInt32(value);

                    return;
                }

                if (memberName == ta.aax.NQ())
                {
                    ((SOLVATOR.Unit)target).m_moveFootEffect = (string)value;

                    return;
                }

                if (memberName == ta.aax.Nq())
                {
                    ((SOLVATOR.Unit)target).m_moveFootSE = (string)value;

                    return;
                }

                if (memberName == ta.aax.NR())
                {
                    ((SOLVATOR.Unit)target).m_navMeshAgent = (UnityEngine.NavMeshAgent)value;

                    return;
                }

                if (memberName == ta.aax.Nr())
                {
                    ((SOLVATOR.Unit)target).m_originalAngularSP = System.Convert.ToSingle(value);

                    return;
                }

                if (memberName == ta.aax.NS())
                {
                    ((SOLVATOR.Unit)target).m_originalMoveSP = System.Convert.ToSingle(value);

                    return;
                }

                // A plain cast: null is stored, and any other type throws InvalidCastException.
                if (memberName == ta.aax.Ns())
                {
                    ((SOLVATOR.Unit)target).m_playerData = (SOLVATOR.VocationData)value;

                    return;
                }

                // Same int rules as m_minUpdateDis: rounding to the nearest even integer, and
                // OverflowException when out of range.
                if (memberName == ta.aax.NT())
                {
                    ((SOLVATOR.Unit)target).m_scriptIndex = System.Convert.ToInt32(value);

                    return;
                }

                // Same unboxing rule as the other enum branches.
                if (memberName == ta.aax.Nt())
                {
                    ((SOLVATOR.Unit)target).m_shadowType = (SOLVATOR.ShadowType)(int)value;

                    return;
                }

                if (memberName == ta.aax.NU())
                {
                    ((SOLVATOR.Unit)target).m_title = (string)value;

                    return;
                }

                // Same unboxing rule. The UnitType enum returned by the getter passes only when
                // its underlying type is int.
                if (memberName == ta.aax.Nu())
                {
                    ((SOLVATOR.Unit)target).m_unitType = (SOLVATOR.UnitType)(int)value;

                    return;
                }

                if (memberName == ta.aax.NV())
                {
                    ((SOLVATOR.Unit)target).m_weaponType = (SOLVATOR.UnitWeaponType)(int)value;

                    return;
                }

                if (memberName == ta.aax.Nv())
                {
                    ((SOLVATOR.Unit)target).NavAvoidancePriority = System.Convert.ToInt32(value);

                    return;
                }

                // A UnityEngine enum, but it still needs a boxed int or a value whose underlying
                // type is int. A boxed byte or long fails the unboxing.
                if (memberName == ta.aax.NW())
                {
                    ((SOLVATOR.Unit)target).NavAvoidanceType = (UnityEngine.ObstacleAvoidanceType)(int)value;

                    return;
                }

                if (memberName == ta.aax.Nw())
                {
                    ((SOLVATOR.Unit)target).NavEnable = System.Convert.ToBoolean(value);

                    return;
                }

                // Unboxes a UnityEngine.Vector3, so value must hold exactly a Vector3. Null throws
                // NullReferenceException, and another struct type throws InvalidCastException.
                // This name has no getter branch, so a read of nB reaches the base.
                if (memberName == ta.aax.nB())
                {
                    ((SOLVATOR.Unit)target).NavObstacleSize = (UnityEngine.Vector3)value;

                    return;
                }

                // Same float rules as the other Convert.ToSingle branches. The other radius
                // members have no setter branch.
                if (memberName == ta.aax.Nx())
                {
                    ((SOLVATOR.Unit)target).NavRadius = System.Convert.ToSingle(value);

                    return;
                }

                // Last listed member, so reaching it costs every comparison above.
                if (memberName == ta.aax.nA())
                {
                    ((SOLVATOR.Unit)target).TriggerEnable = System.Convert.ToBoolean(value);

                    return;
                }

                // Any other name, including every read-only member listed in MemberValueGet, is
                // written by the base with the same context, target, value and flag.
                base.MemberValueSet(context, target, memberName, value, flag);
            }
        }
    }
}
