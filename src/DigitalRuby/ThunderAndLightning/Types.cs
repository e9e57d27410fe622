/*
 * Lightning bolt quality and render mode enums, plus serializable min/max pairs of floats and
 * integers.
 */
namespace DigitalRuby.ThunderAndLightning {

    public enum LightningBoltQualitySetting {

        UseScript = 0,
        LimitToQualitySetting = 1

    }

    public enum LightningBoltRenderMode {

        MeshRendererSquareBillboardGlow = 0,
        MeshRendererLineGlow = 1

    }

    /// <summary>
    /// The [Serializable] attribute lets Unity store these public fields; no code here checks that
    /// Minimum is at most Maximum.
    /// </summary>
    [System.Serializable]
    public struct RangeOfFloats {

        public float Minimum;
        public float Maximum;

    }

    [System.Serializable]
    public struct RangeOfIntegers {

        public int Minimum;
        public int Maximum;

    }

}
