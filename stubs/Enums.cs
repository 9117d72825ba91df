// Stand-in for two enums of Unity's: UnityEngine.Animations.Axis and
// UnityEngine.Rendering.ShadowCastingMode.
namespace UnityEngine.Animations
{
    public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
