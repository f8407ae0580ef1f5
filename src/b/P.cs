/*
 * Gives scripts access to a Unity Transform by member name. P registers the Transform type, a
 * keyword and a nested ut instance. ut turns each incoming name into a Transform property.
 * MemberValueGet returns the property's current value paired with its declared type in a new tb,
 * and MemberValueSet casts the supplied object and assigns it. Names are tested in turn against
 * strings returned by ta.aax methods, the first equal string picks the property, and any unmatched
 * name goes to the base class.
 */
using System;
using UnityEngine;


namespace b {
    /// <summary>
    /// Registers Transform; the fields assigned in the constructor are inherited from global::a.S.
    /// </summary>
    public class P : global::a.S {
        public P() {
            // type and A hold the Transform type in two forms, converted explicitly in each
            // direction.
            type = (global::B.o) typeof(Transform);
            A = (Type) type;
            // keyword comes from ta.aax.LW(), the same helper class that supplies the member names
            // ut compares against.
            keyword = ta.aax.LW();
            // ut is built from the same converted-back expression that sets A.
            function = new ut((Type) type);
        }

        /// <summary>
        /// Ignores context and targetType and only casts: a Transform comes back as the same
        /// reference, null passes through, and any other object throws InvalidCastException.
        /// </summary>
        public override object ConvertTo(global::A.A context, object value, global::B.o targetType) {
            return (Transform) value;
        }

        /// <summary>
        /// Each override checks its own Transform names and passes every other name to the
        /// global::a.R base.
        /// </summary>
        public class ut : global::a.R {
            public ut(Type type) : base(type) {
            }

            /// <summary>
            /// Each branch builds a fresh tb whose type is the property's declared type, not the
            /// value's runtime type, so parent reports Transform even when the value is null.
            /// target must be a Transform or the cast throws InvalidCastException; option only
            /// reaches the base call.
            /// </summary>
            public override global::A.A.tb MemberValueGet(global::A.A context, object target, string memberName, bool option = false) {
                global::A.A.tb result;
                // The ta.aax methods are called again on every lookup, and string == compares
                // ordinally and case-sensitively.
                if (memberName == ta.aax.lg()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(int);
                    // childCount counts direct children only; this name has no setter branch, so
                    // writes to it go to the base.
                    result.value = ((Transform) target).childCount;
                    return result;
                }
                else if (memberName == ta.aax.kS()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    result.value = ((Transform) target).eulerAngles;
                    return result;
                }
                else if (memberName == ta.aax.lH()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    result.value = ((Transform) target).forward;
                    return result;
                }
                else if (memberName == ta.aax.lh()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(bool);
                    result.value = ((Transform) target).hasChanged;
                    return result;
                }
                else if (memberName == ta.aax.lI()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    result.value = ((Transform) target).localEulerAngles;
                    return result;
                }
                else if (memberName == ta.aax.li()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    result.value = ((Transform) target).localPosition;
                    return result;
                }
                else if (memberName == ta.aax.lJ()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Quaternion);
                    result.value = ((Transform) target).localRotation;
                    return result;
                }
                else if (memberName == ta.aax.lj()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    result.value = ((Transform) target).localScale;
                    return result;
                }
                else if (memberName == ta.aax.lK()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Matrix4x4);
                    // The matrix properties are read-only on Transform and appear only in the
                    // getter.
                    result.value = ((Transform) target).localToWorldMatrix;
                    return result;
                }
                else if (memberName == ta.aax.lk()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    // lossyScale is read-only, so it too has no setter branch.
                    result.value = ((Transform) target).lossyScale;
                    return result;
                }
                else if (memberName == ta.aax.lL()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Transform);
                    // A Transform with no parent yields null here.
                    result.value = ((Transform) target).parent;
                    return result;
                }
                else if (memberName == ta.aax.ll()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    result.value = ((Transform) target).position;
                    return result;
                }
                else if (memberName == ta.aax.lM()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    result.value = ((Transform) target).right;
                    return result;
                }
                else if (memberName == ta.aax.lm()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Transform);
                    // root is read-only; a Transform without a parent returns itself.
                    result.value = ((Transform) target).root;
                    return result;
                }
                else if (memberName == ta.aax.kX()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Quaternion);
                    result.value = ((Transform) target).rotation;
                    return result;
                }
                else if (memberName == ta.aax.lN()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Vector3);
                    result.value = ((Transform) target).up;
                    return result;
                }
                else if (memberName == ta.aax.ln()) {
                    result = new global::A.A.tb();
                    result.type = (global::B.o) typeof(Matrix4x4);
                    result.value = ((Transform) target).worldToLocalMatrix;
                    return result;
                }
                else {
                    // Names not matched above, including other spellings or casings of these, are
                    // resolved by the base class.
                    return base.MemberValueGet(context, target, memberName, option);
                }
            }

            /// <summary>
            /// Has branches only for writable properties, so childCount, localToWorldMatrix,
            /// lossyScale, root and worldToLocalMatrix fall to the base. Vector3 and Quaternion
            /// values are unboxed with a direct cast, so the object must be exactly that struct;
            /// null or a boxed Vector4 throws.
            /// </summary>
            public override void MemberValueSet(global::A.A context, object target, string memberName, object value, bool option = false) {
                // hasChanged is the only value passed through Convert.ToBoolean, so 1 or "true"
                // become true and null becomes false. parent takes a reference cast where null
                // detaches the object to the scene root.
                if (memberName == ta.aax.kS()) {
                    ((Transform) target).eulerAngles = (Vector3) value;
                    return;
                }
                else if (memberName == ta.aax.lH()) {
                    ((Transform) target).forward = (Vector3) value;
                    return;
                }
                else if (memberName == ta.aax.lh()) {
                    ((Transform) target).hasChanged = Convert.ToBoolean(value);
                    return;
                }
                else if (memberName == ta.aax.lI()) {
                    ((Transform) target).localEulerAngles = (Vector3) value;
                    return;
                }
                else if (memberName == ta.aax.li()) {
                    ((Transform) target).localPosition = (Vector3) value;
                    return;
                }
                else if (memberName == ta.aax.lJ()) {
                    ((Transform) target).localRotation = (Quaternion) value;
                    return;
                }
                else if (memberName == ta.aax.lj()) {
                    ((Transform) target).localScale = (Vector3) value;
                    return;
                }
                else if (memberName == ta.aax.lL()) {
                    ((Transform) target).parent = (Transform) value;
                    return;
                }
                else if (memberName == ta.aax.ll()) {
                    ((Transform) target).position = (Vector3) value;
                    return;
                }
                else if (memberName == ta.aax.lM()) {
                    ((Transform) target).right = (Vector3) value;
                    return;
                }
                else if (memberName == ta.aax.kX()) {
                    ((Transform) target).rotation = (Quaternion) value;
                    return;
                }
                else if (memberName == ta.aax.lN()) {
                    ((Transform) target).up = (Vector3) value;
                    return;
                }
                else {
                    // Read-only Transform names and unknown names arrive here, with option
                    // forwarded unchanged.
                    base.MemberValueSet(context, target, memberName, value, option);
                }
            }
        }
    }
}
