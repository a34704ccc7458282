/*
 * Groups plain value sets whose members number from 0 in order, so each type's first member is its
 * default.
 */
namespace GPUInstancer
{
    public enum BillboardQuality { Low, Mid, High, VeryHigh }

    /// <summary>
    /// Each value is its position, not the number in its name: x64 is 0 and x1024 is 4.
    /// </summary>
    public enum GPUIComputeThreadCount { x64, x128, x256, x512, x1024 }

    public enum GPUIMatrixHandlingType { Default, MatrixAppend, CopyToTexture }

    public enum GPUIOcclusionCullingType { Default, CopyTexture }

    public enum GPUIPlatform { Default, OpenGLCore, Metal, GLES31, Vulkan, PS4, XBoxOne }

    public enum GPUInstancerEventType { DetailInitializationFinished, TreeInitializationFinished }

    public enum GPUInstancerTreeType { None, MeshTree, TreeCreatorTree, SoftOcclusionTree, SpeedTree, SpeedTree8 }

    public enum PrefabInstancingState { None, Disabled, Instanced }
}
