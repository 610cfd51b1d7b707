namespace testBallGame1
{
    /// <summary>
    /// Plain value holder. Every field except Name can be changed after construction.
    /// </summary>
    public class BloomSettings
    {
        #region Fields


        public readonly string Name;

        // Controls how bright a pixel needs to be before it will bloom.
        // Zero makes everything bloom equally, while higher values select
        // only brighter colors. Somewhere between 0.25 and 0.5 is good.
        public float BloomThreshold;

        // Controls how much blurring is applied to the bloom image.
        // The typical range is from 1 up to 10 or so.
        public float BlurAmount;

        // Controls the amount of the bloom and base images that
        // will be mixed into the final scene. Range 0 to 1.
        public float BloomIntensity;
        public float BaseIntensity;

        // Independently control the color saturation of the bloom
        // and base images. Zero is totally desaturated, 1.0 leaves
        // saturation unchanged, while higher values increase the
        // saturation level.
        public float BloomSaturation;
        public float BaseSaturation;

        #endregion

        #region Constructor

        // Constructor.
        public BloomSettings(string name, float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            // Arguments follow field order. ("SubtleGlow", 0.5f, 3, 0.8f, 0.8f, 1, 1) gives
            // threshold 0.5, blur 3, both intensities 0.8 and unchanged saturation.
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        #endregion
    }
}
