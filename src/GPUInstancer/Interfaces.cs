/*
 * Declares two interfaces and no implementation. The first resolves shaders and materials against
 * a caller-supplied list of ShaderInstance. The second sets, sizes and releases per-instance
 * variation buffers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GPUInstancer
{
    public interface GPUInstancerShaderBindingsExtension
    {
        Shader GetInstancedShader(List<ShaderInstance> shaderInstances, string shaderName);
        Material GetInstancedMaterial(List<ShaderInstance> shaderInstances, Material originalMaterial);
        bool ClearEmptyShaderInstances(List<ShaderInstance> shaderInstances);
        bool IsShadersInstancedVersionExists(List<ShaderInstance> shaderInstances, string shaderName);
        string GetExtensionCode();
    }

    public interface IPrefabVariationData
    {
        /// <summary>
        /// setDefaults is true when omitted, and C# takes that default from the type a call is made
        /// through, so calls made via this interface get true.
        /// </summary>
        void InitializeBufferAndArray(int count, bool setDefaults = true);
        void SetInstanceData(GPUInstancerPrefab prefabInstance);
        void SetBufferData(int managedBufferStartIndex, int computeBufferStartIndex, int count);
        void SetVariation(MaterialPropertyBlock mpb);
        void SetNewBufferSize(int newCount);
        GPUInstancerPrefabPrototype GetPrototype();
        string GetBufferName();
        void ReleaseBuffer();
    }
}
