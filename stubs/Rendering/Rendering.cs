// Stand-in for the render pipeline packages (core and Universal): post-processing volumes and their
// parameters, the URP light data, and the shadow, light probe and graphics format enums.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum LightProbeUsage { Off, BlendProbes }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile : Object
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        /// <summary>
        /// Adding a second component of a type already in the list just appends another here, and
        /// TryGet then returns the earlier one; the render pipeline's VolumeProfile.Add throws
        /// InvalidOperationException when that type is already present.
        /// </summary>
        public T Add<T>() where T : VolumeComponent, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }
    }

    public class VolumeComponent : Object { }

    public class VolumeParameter<T>
    {
        protected T m_Value;
        public VolumeParameter(T value) { m_Value = value; }
        public virtual T value { get => m_Value; set => m_Value = value; }
    }

    public class MinFloatParameter : VolumeParameter<float>
    {
        public float min;
        public MinFloatParameter(float value, float min) : base(value) { this.min = min; this.value = value; }
        public override float value { get => m_Value; set => m_Value = Mathf.Max(min, value); }
    }

    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max) : base(value) { this.min = min; this.max = max; this.value = value; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Bloom : VolumeComponent
    {
        public MinFloatParameter threshold = new MinFloatParameter(0.9f, 0f);
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
        public ClampedFloatParameter scatter = new ClampedFloatParameter(0.7f, 0f, 1f);
    }

    public class UniversalAdditionalLightData : MonoBehaviour
    {
        public uint renderingLayers = 1;
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None, R8_UNorm, R8G8B8A8_UNorm, R8G8B8A8_SRGB, R16_SFloat, R16G16B16A16_SFloat, R32_SFloat, R32G32B32A32_SFloat
    }
}
