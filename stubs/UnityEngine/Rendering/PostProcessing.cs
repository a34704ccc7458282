// Stand-in for UnityEngine.Rendering (CommandBuffer, RenderTargetIdentifier) and the Post Processing
// Stack v2 (UnityEngine.Rendering.PostProcessing) types the game's Grayscale effect derives from; no
// effect is ever rendered. Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine.Rendering
{
    public class CommandBuffer
    {
    }

    public struct RenderTargetIdentifier
    {
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public enum PostProcessEvent
    {
        AfterStack = 1
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PostProcessAttribute : Attribute
    {
        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView)
        {
        }
    }

    public class PostProcessEffectSettings : ScriptableObject
    {
    }

    [Serializable]
    public class FloatParameter
    {
        public float value;

        public static implicit operator float(FloatParameter prop)
        {
            return prop.value;
        }
    }

    public abstract class PostProcessEffectRenderer<T> where T : PostProcessEffectSettings
    {
        public T settings { get; internal set; }

        public abstract void Render(PostProcessRenderContext context);
    }

    public sealed class PostProcessRenderContext
    {
        public PropertySheetFactory propertySheets { get; } = new PropertySheetFactory();
        public CommandBuffer command { get; } = new CommandBuffer();
        public RenderTargetIdentifier source { get; }
        public RenderTargetIdentifier destination { get; }
    }

    public sealed class PropertySheetFactory
    {
        /// <summary>
        /// Ignores the shader and returns a new sheet on every call; the real factory keeps one
        /// sheet per shader.
        /// </summary>
        public PropertySheet Get(Shader shader)
        {
            return new PropertySheet();
        }
    }

    public sealed class PropertySheet
    {
        public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
    }

    public static class RuntimeUtilities
    {
        /// <summary>
        /// Records nothing; the real extension adds a full-screen triangle draw to the command
        /// buffer.
        /// </summary>
        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass)
        {
        }
    }
}
