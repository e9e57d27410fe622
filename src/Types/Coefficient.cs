/*
 * Stores a 0..1 factor as a whole percentage in a signed byte: SetValue clamps, then truncates, so
 * 0.237 becomes 23 and reads back as 0.23.
 */
using MW2.Database;
using UnityEngine;

namespace MW2.Types
{
    [System.Serializable]
    public struct Coefficient
    {
        public sbyte value;
        
        public float GetValue()
        {
            return value * 0.01f;
        }

        public void SetValue(float value)
        {
            value = Mathf.Clamp01(value);
            this.value = (sbyte)(value * 100f);
        }
    }
}
