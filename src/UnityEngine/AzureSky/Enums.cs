using UnityEngine;

namespace UnityEngine.AzureSky
{
    /// <summary>
    /// Modes of cloud rendering.
    /// </summary>
    public enum AzureCloudMode { EmptySky, StaticClouds, DynamicClouds }

    /// <summary>
    /// Kinds of output a sky property can be driven by.
    /// </summary>
    public enum AzureOutputType
    {
        /// <summary>
        /// Slider takes a single value, while the curve and gradient kinds are read against the
        /// timeline, sun or moon.
        /// </summary>
        Slider,
        TimelineCurve,
        SunCurve,
        MoonCurve,
        /// <summary>
        /// A constant color, as opposed to the three gradient kinds below.
        /// </summary>
        Color,
        TimelineGradient,
        SunGradient,
        MoonGradient
    }

    /// <summary>
    /// Modes of the scattering color.
    /// </summary>
    public enum AzureScatteringMode { Automatic, CustomColor }

    /// <summary>
    /// Modes of sending the shader properties.
    /// </summary>
    public enum AzureShaderUpdateMode { Global, ByMaterial }

    /// <summary>
    /// Direction of the time progression.
    /// </summary>
    public enum AzureTimeDirection { Forward, Back }

    /// <summary>
    /// Modes of repeating the time cycle.
    /// </summary>
    public enum AzureTimeRepeatMode { Off, ByDay, ByMonth, ByYear }

    /// <summary>
    /// Kinds of time system.
    /// </summary>
    public enum AzureTimeSystem { Simple, Realistic }
}
