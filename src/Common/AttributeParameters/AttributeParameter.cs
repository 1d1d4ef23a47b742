using System;
using System.Collections.Generic;
using Common.AttributeParameters.Modifiers;
using UnityEngine;

namespace Common.AttributeParameters
{
    /// Данный класс нужен для реализации ролевых параметров.
    /// Параметру задается базовое значение (baseValue),
    /// к которому применяются модификаторы (прибавить или увеличить на долю от базового значения)
    [Serializable]
    public sealed class AttributeParameter
    {
        private readonly IList<Modifier> modifiers = new List<Modifier>();

        public AttributeParameter(float baseValue)
        {
            BaseValue = baseValue;
            Value = baseValue;
        }

        /// value - значение, на основании которого идут вычисления характеристик
        /// baseValue - базовое значение, изначально равное value
        /// modifiers - список модификаторов для values
        public float Value { get; private set; }
        public float BaseValue { get; private set; }

        public void ApplyModifier(Modifier modifier)
        {
            modifiers.Add(modifier);
            CalculateValue();
        }

        /// <summary>
        /// Removes only the first equal entry; as a struct, equality is by type and value, so any
        /// identical modifier matches.
        /// </summary>
        public void RemoveModifier(Modifier modifier)
        {
            modifiers.Remove(modifier);
            CalculateValue();
        }

        public void RemoveAll()
        {
            modifiers.Clear();
            CalculateValue();
        }

        /// Вычисляет value с учетом всех модификаторов
        private void CalculateValue()
        {
            // Percent modifiers always scale BaseValue, never the running Value, so order does not
            // matter: base 10 with Absolute 5 and a 0.5 percent modifier gives 10 + 5 + 5 = 20 either
            // way.
            Value = BaseValue;
            for (int i = 0; i < modifiers.Count; i++)
            {
                Modifier m = modifiers[i];
                if (m.Type == ModifierType.Absolute)
                {
                    Value = Value + modifiers[i].Value;
                }
                else
                {
                    Value = Value + modifiers[i].Value*BaseValue;
                }
            }
            // The result is clamped at 0, so large negative modifiers cannot push Value below
            // zero.
            if (Value < 0)
            {
                Value = 0;
            }
        }
    }
}
