// Stand-in for Unity Standard Assets image effects, not the library.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    // Initialize(bool) and Original* are the project's additions: the inspector strengths are kept as
    // the "original" values and the effect starts off (or on) as asked.
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float chromaticAberration = 0.2f;
        public float blur = 0.0f;
        public float OriginalBlur { get; private set; }
        public float OriginalChromaticAberration { get; private set; }

        public void Initialize(bool aEnable)
        {
            OriginalBlur = blur;
            OriginalChromaticAberration = chromaticAberration;
            if (!aEnable) { blur = 0f; chromaticAberration = 0f; }
            enabled = aEnable;
        }
    }

    public class MotionBlur : MonoBehaviour
    {
        public float blurAmount = 0.8f;
        public float OriginalBlurAmount { get; private set; }

        public void Initialize(bool aEnable)
        {
            OriginalBlurAmount = blurAmount;
            if (!aEnable) blurAmount = 0f;
            enabled = aEnable;
        }
    }

    public class Fisheye : MonoBehaviour
    {
        public float strengthX = 0.05f;
        public float strengthY = 0.05f;
        public float OriginalStrengthX { get; private set; }
        public float OriginalStrengthY { get; private set; }

        public void Initialize(bool aEnable)
        {
            OriginalStrengthX = strengthX;
            OriginalStrengthY = strengthY;
            if (!aEnable) { strengthX = 0f; strengthY = 0f; }
            enabled = aEnable;
        }
    }
}
