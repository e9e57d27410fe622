/*
 * Defines serializable numeric modifiers: a value that is either a constant or a fresh random pick
 * between two bounds, applied to an input either by replacing it (Sign.Set) or by adding to it,
 * with a reverse operation to undo the change. FloatWithPercentValue adds a mode that treats the
 * value as a percentage of the input.
 */
using System;
using UnityEngine;

namespace MW2.Database.Values
{
    [Serializable]
    public class BaseValue
    {
        [SerializeField] protected Sign sign;

        public Sign GetSign()
        {
            return this.sign;
        }
    }

    [Serializable]
    public class FloatValue : BaseValue
    {
        [SerializeField] private Type valueType;
        [SerializeField] public float value;
        [SerializeField] public float fromValue;
        [SerializeField] public float toValue;

        public enum Type : byte
        {
            Constant = 0,
            RandomBetweenTwoConstants = 1,
        }

        /// <summary>
        /// In RandomBetweenTwoConstants mode each call draws a new number, so Eval and EvalReverse
        /// on the same object need not use the same amount.
        /// </summary>
        public float GetValue()
        {
            var testValue = this.value;
            if (this.valueType == FloatValue.Type.RandomBetweenTwoConstants)
            {
                return UnityEngine.Random.Range(this.fromValue, this.toValue);
            }

            return testValue;
        }

        public virtual float Eval(float value)
        {
            // Any sign other than Set adds, and EvalReverse subtracts the same way: with 5, an
            // input of 10 becomes 15 and reverses to 10.
            if (this.sign == Sign.Set) return this.GetValue();
            return value + this.GetValue();
        }

        public virtual float EvalReverse(float value)
        {
            if (this.sign == Sign.Set) return this.GetValue();
            return value - this.GetValue();
        }
    }

    [Serializable]
    public class FloatWithPercentValue : FloatValue
    {
        [Tooltip("Value range -1..1")]
        [SerializeField] protected bool valueAsPercent;

        /// <summary>
        /// In percent mode the value is in percent units: with 10, Set gives 10% of the input (200
        /// becomes 20) and other signs add 10% (200 becomes 220).
        /// </summary>
        public override float Eval(float value)
        {
            if (this.valueAsPercent)
            {
                var percent = this.GetValue();
                if (this.sign == Sign.Set) return value * percent * 0.01f;
                return value + value * percent * 0.01f;
            }

            return base.Eval(value);
        }

        public override float EvalReverse(float value)
        {
            if (this.valueAsPercent)
            {
                var percent = this.GetValue();
                if (this.sign == Sign.Set)
                {
                    // A zero percent under Set cannot be inverted, so the input is returned
                    // unchanged instead of dividing by zero. Otherwise 20 with percent 10 reverses
                    // to 200, and 220 under an additive sign reverses as 220 / 1.1 to 200.
                    if (Mathf.Abs(percent) <= 0f) return value;
                    return value / percent / 0.01f;
                }
                return value / (1f + percent * 0.01f);
            }

            return base.EvalReverse(value);
        }
    }
}
