using Yargis.Components;

namespace Yargis
{
    /// <summary>
    /// A value that is dynamic; they can be controlled by scripts for
    /// setting and getting.
    /// </summary>
    /// <typeparam name="DataType"></typeparam>
    public class DynaValue<DataType>
    {
        /// <summary>
        /// The user, the entity that is using this <see cref="DynaValue"/>
        /// </summary>
        public Entity User;

        private IValueComponent val;

        /// <summary>
        /// <see cref="LuaRunner"/> used to get the value
        /// </summary>
        public LuaRunner GetScript;
        /// <summary>
        /// <see cref="LuaRunner"/> used to set the value
        /// </summary>
        public LuaRunner SetScript;

        public DynaValue()
        {
        }

        public IValueComponent ValueCompI
        {
            get { return val; }
            set { val = value; }
        }

        /// <summary>
        /// Returns null when the stored component is not a ValueComponent of this DataType, even
        /// when one is set through ValueCompI.
        /// </summary>
        public ValueComponent<DataType> ValueComp
        {
            get
            {
                if (val is ValueComponent<DataType>)
                {
                    return val as ValueComponent<DataType>;
                }
                else
                    return null;
            }
            set
            {
                val = value;
            }
        }
    }
}
