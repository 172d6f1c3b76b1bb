/*
 * Holds serializable on/off defaults, one flag per graphics effect, including particle systems.
 */
using System;

namespace Belbelia
{
    [Serializable]
    public class GraphicDefaultValues
    {
        public bool chromaticAberration;
        public bool vignette;
        public bool bloom;
        public bool colorGradient;
        public bool grainEffect;
        public bool particleSystem;
    }
}
