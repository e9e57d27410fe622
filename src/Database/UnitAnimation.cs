/*
 * Holds animation parameters: curves with time and amplitude scales for angle, X/Y position
 * offset, weapon Y offset and weapon angle, plus shadow values. Each parameter is a wrapper whose
 * overrided flag chooses between its own value and the same property of baseSource. Since
 * baseSource's properties resolve the same way, values inherit through a chain of sources. Each
 * Get method evaluates a curve at time multiplied by a time scale and multiplies the result by a
 * scale; the angle methods also multiply by a per-orientation factor.
 */
using System;
using ME;
using UnityEngine;

namespace MW2.Database
{
    public class UnitAnimation : DatabaseItem<UnitAnimation>
    {

        [Header("Base")]
        public UnitAnimation baseSource;

        [Serializable]
        public struct FloatVar {

            public bool overrided;
            [ReadOnly("overrided", false)]
            public float value;

            /// <summary>
            /// Without an override the base value is used even when there is no baseSource, in
            /// which case the property passes 0. For example, with baseSource null, overrided false
            /// and value 2, the result is 0.
            /// </summary>
            public float Get(float baseSourceValue) {
                if (this.overrided == false) return baseSourceValue;
                return this.value;
            }

        }
        
        [Serializable]
        public struct CurveVar {

            public bool overrided;
            [ReadOnly("overrided", false)]
            public AnimationCurve value;
            
            /// <summary>
            /// Unlike FloatVar, a null base falls back to this struct's own value even when not
            /// overridden, so a root source with no overrides still uses its own curve.
            /// </summary>
            public AnimationCurve Get(AnimationCurve baseSourceValue) {
                if (this.overrided == false && baseSourceValue != null) return baseSourceValue;
                return this.value;
            }

        }
        
        [Serializable]
        public struct FloatArrayVar {

            public bool overrided;
            [ReadOnly("overrided", false)]
            public float[] value;
            
            /// <summary>
            /// Follows the same rule as CurveVar: the own array is used when overridden or when the
            /// base gives null.
            /// </summary>
            public float[] Get(float[] baseSourceValue) {
                if (this.overrided == false && baseSourceValue != null) return baseSourceValue;
                return this.value;
            }

        }
        
        [Header("Angles (Z)")]
        public FloatVar angleZTimeScaleValue;
        /// <summary>
        /// Float properties pass 0 for a missing baseSource, while curve and array properties pass
        /// null; the wrapper Get methods decide how each case is treated.
        /// </summary>
        public float angleZTimeScale { get { return this.angleZTimeScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.angleZTimeScale); } }
        public FloatVar angleZScaleValue;
        public float angleZScale { get { return this.angleZScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.angleZScale); } }
        public CurveVar angleZValue;
        public AnimationCurve angleZ { get { return this.angleZValue.Get(this.baseSource == null ? null : this.baseSource.angleZ); } }
        public FloatArrayVar angleFactorsValue;
        public float[] angleFactors { get { return this.angleFactorsValue.Get(this.baseSource == null ? null : this.baseSource.angleFactors); } }

        [Header("Unit Position (X)")]
        public FloatVar positionOffsetXTimeScaleValue;
        public float positionOffsetXTimeScale { get { return this.positionOffsetXTimeScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.positionOffsetXTimeScale); } }
        public FloatVar positionOffsetXScaleValue;
        public float positionOffsetXScale { get { return this.positionOffsetXScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.positionOffsetXScale); } }
        public CurveVar positionOffsetXValue;
        public AnimationCurve positionOffsetX { get { return this.positionOffsetXValue.Get(this.baseSource == null ? null : this.baseSource.positionOffsetX); } }

        [Header("Unit Position (Y)")]
        public FloatVar positionOffsetYTimeScaleValue;
        public float positionOffsetYTimeScale { get { return this.positionOffsetYTimeScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.positionOffsetYTimeScale); } }
        public FloatVar positionOffsetYScaleValue;
        public float positionOffsetYScale { get { return this.positionOffsetYScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.positionOffsetYScale); } }
        public CurveVar positionOffsetYValue;
        public AnimationCurve positionOffsetY { get { return this.positionOffsetYValue.Get(this.baseSource == null ? null : this.baseSource.positionOffsetY); } }
        
        [Header("Weapon Position (Y)")]
        public FloatVar weaponOffsetYTimeScaleValue;
        public float weaponOffsetYTimeScale { get { return this.weaponOffsetYTimeScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.weaponOffsetYTimeScale); } }
        public FloatVar weaponOffsetYScaleValue;
        public float weaponOffsetYScale { get { return this.weaponOffsetYScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.weaponOffsetYScale); } }
        public CurveVar weaponOffsetYValue;
        public AnimationCurve weaponOffsetY { get { return this.weaponOffsetYValue.Get(this.baseSource == null ? null : this.baseSource.weaponOffsetY); } }

        [Header("Weapon Angle (Z)")]
        public FloatVar weaponAngleZTimeScaleValue;
        public float weaponAngleZTimeScale { get { return this.weaponAngleZTimeScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.weaponAngleZTimeScale); } }
        public FloatVar weaponAngleZScaleValue;
        public float weaponAngleZScale { get { return this.weaponAngleZScaleValue.Get(this.baseSource == null ? 0f : this.baseSource.weaponAngleZScale); } }
        public CurveVar weaponAngleZValue;
        public AnimationCurve weaponAngleZ { get { return this.weaponAngleZValue.Get(this.baseSource == null ? null : this.baseSource.weaponAngleZ); } }
        public FloatArrayVar weaponAngleFactorsValue;
        public float[] weaponAngleFactors { get { return this.weaponAngleFactorsValue.Get(this.baseSource == null ? null : this.baseSource.weaponAngleFactors); } }
        
        [Header("Shadow")]
        public FloatVar shadowOffsetXValue;
        public float shadowOffsetX { get { return this.shadowOffsetXValue.Get(this.baseSource == null ? 0f : this.baseSource.shadowOffsetX); } }
        public FloatVar shadowOffsetYValue;
        public float shadowOffsetY { get { return this.shadowOffsetYValue.Get(this.baseSource == null ? 0f : this.baseSource.shadowOffsetY); } }
        public CurveVar shadowSizeValue;
        public AnimationCurve shadowSize { get { return this.shadowSizeValue.Get(this.baseSource == null ? null : this.baseSource.shadowSize); } }

        public float speed = 1f;
        
        public float GetAngleZ(int orientation, float time) {
            // orientation indexes the resolved factors array, so it must lie within that array's
            // length.
            var factor = this.angleFactors[orientation];
            // For example, time 0.5 with time scale 2 evaluates the curve at 1; a curve value of
            // 0.3 with scale 10 and factor -1 gives -3.
            return this.angleZ.Evaluate(time * this.angleZTimeScale) * this.angleZScale * factor;
        }
        
        public float GetPositionOffsetX(int orientation, float time) {
            // orientation is not used for position or weapon offsets; only the angle methods apply
            // per-orientation factors.
            return this.positionOffsetX.Evaluate(time * this.positionOffsetXTimeScale) * this.positionOffsetXScale;
        }

        public float GetPositionOffsetY(int orientation, float time) {
            return this.positionOffsetY.Evaluate(time * this.positionOffsetYTimeScale) * this.positionOffsetYScale;
        }
        
        public float GetWeaponOffsetY(int orientation, float time) {
            return this.weaponOffsetY.Evaluate(time * this.weaponOffsetYTimeScale) * this.weaponOffsetYScale;
        }

        public float GetWeaponAngleZ(int orientation, float time) {
            // Uses the same formula as GetAngleZ, with the weapon's own curve, scales and factors.
            var factor = this.weaponAngleFactors[orientation];
            return this.weaponAngleZ.Evaluate(time * this.weaponAngleZTimeScale) * this.weaponAngleZScale * factor;
        }

        public float GetShadowSize(int orientation, float time) {
            // Evaluated at raw time, with no time scale or amplitude scale applied.
            return this.shadowSize.Evaluate(time);
        }

    }
}
