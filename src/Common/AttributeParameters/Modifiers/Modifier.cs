using UnityEngine;

namespace Common.AttributeParameters.Modifiers
{
    /// Модификатор, отвечающий за модификацию параметров в ролевой системе.
    public struct Modifier
    {
        /// <summary>
        /// Value is an absolute amount for Absolute and a fraction of the base value for any other
        /// type.
        /// </summary>
        private readonly float modifierValue;
        private readonly ModifierType modifierType;

        public Modifier(ModifierType type, float value)
        {
            modifierType = type;
            modifierValue = value;
        }

        public float Value
        {
            get
            {
                return modifierValue;
            }
        }

        public ModifierType Type
        {
            get
            {
                return modifierType;
            }
        }
    }
}
