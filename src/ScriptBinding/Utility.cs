/*
 * Binds the Utility type for the script environment. The constructor stores the type, a keyword
 * and a nested function object. That function object answers one static value name with
 * Utility.curTime as a Single and passes every other name to the base lookup.
 */
namespace ScriptBinding
{
    public class UtilityBinding : a.S
    {
        public UtilityBinding() : base()
        {
            type = (global::B.o)typeof(Utility);
            this.A = (System.Type)type;
            keyword = ta.aax.Ol();
            function = new global::ScriptBinding.UtilityBinding.UtilityFunctions((System.Type)type);
        }

        /// <summary>
        /// Ignores targetType and environment and hands the value back as it is.
        /// </summary>
        public override System.Object ConvertTo(global::A.A environment, object value, global::B.o targetType)
        {
            return value;
        }

        public class UtilityFunctions : a.R
        {
            public UtilityFunctions(System.Type targetType) : base(targetType)
            {
            }

            public override global::A.A.tb StaticValueGet(global::A.A environment, string ValueName)
            {
                if (ValueName == ta.aax.OM())
                {
                    global::A.A.tb result = new global::A.A.tb();
                    result.type = (global::B.o)typeof(System.Single);
                    // The type field above marks the result as Single so it matches this cast.
                    result.value = (System.Single)Utility.curTime;

                    return result;
                }

                // Any name that does not match the one above falls through to the inherited
                // lookup.
                return base.StaticValueGet(environment, ValueName);
            }
        }
    }
}
