// Stand-in for the host's feature contracts: the data each configurator feature carries, with its feature id.
using System;
using System.Collections.Generic;
using Contract.Common;

namespace Contract.Feature
{
    /// <summary>
    /// Device-side resolver shape: a feature is only ever written to the device.
    /// </summary>
    public interface IFeatureResolver<T>
    {
        bool Set(T item);
    }
}

namespace Contract.Feature.Mode
{
    public enum MODE : uint
    {
        DEFAULT = 0,
        CUSTOMIZE = 1,
        PLAYBACK_FIRMWARE = 2,
        PLAYBACK_DRIVER = 3
    }

    [Serializable]
    public class FeatureMode
    {
        public static readonly Guid _id = new Guid("4eb84750-c9f4-4892-b83b-757788f5c1d1");
        public Device Device { get; set; }
        public uint Mode { get; set; }

        public override string ToString()
        {
            return $"FeatureMode {Mode} on {Device}";
        }
    }
}

namespace Contract.UISettingsLib
{
    [Serializable]
    public class UISettings
    {
        public static readonly Guid _id = new Guid("5e804756-21f9-4601-920f-a688ff47e61b");
        public Profile Profile { get; set; }
        public string Settings { get; set; }
    }
}

namespace Contract.LedPowerStateLib
{
    [Serializable]
    public class LedPowerState
    {
        public static readonly Guid _id = new Guid("fd983248-9187-43e7-b666-582dc9bad33e");
        public Device Device { get; set; }
        public bool On { get; set; }

        public override string ToString()
        {
            return $"LedPowerState {On} on {Device}";
        }
    }
}

namespace Contract.LedPowerSettingsLib
{
    [Serializable]
    public class LedPowerSettings
    {
        public static readonly Guid _id = new Guid("b17b044f-d8f5-4f9a-b7d6-eb3e5f151f61");
        public Profile Profile { get; set; }
        public uint IdleTimeout { get; set; }

        public override string ToString()
        {
            return $"LedPowerSettings {IdleTimeout} of {Profile}";
        }
    }
}

namespace Contract.LedBrightnessRegionLib
{
    [Serializable]
    public class LedBrightnessRegion
    {
        public Profile Profile { get; set; }
        public uint RegionId { get; set; }
        public uint Brightness { get; set; }

        public override string ToString()
        {
            return $"LedBrightnessRegion {RegionId}={Brightness} of {Profile}";
        }
    }
}

namespace Contract.LightingEffectsLib
{
    public enum EffectType
    {
        NONE,
        STATIC,
        BREATHING,
        SPECTRUMCYCLING,
        WAVE,
        REACTIVE,
        CIRCULARWIPE
    }

    public class LightingEffects
    {
        public static readonly Guid _id = new Guid("993940ab-d308-4f40-a36e-197f1f89395d");
    }
}

namespace Contract.IdenticalRegionLightingEffectsLib
{
    public class IdenticalRegionLightingEffects
    {
        public static readonly Guid _id = new Guid("12a1cc3b-578e-4182-a498-afb10a88d125");
    }
}

namespace Contract.ChromaSDKLib
{
    public enum ApplicationType
    {
        Application,
        Game
    }

    [Serializable]
    public class ChromaApplication
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public ApplicationType AppType { get; set; }
        public string Description { get; set; }
        public string Developer { get; set; }
        public bool Enabled { get; set; }
        public string ExePath { get; set; }
        public string WebSite { get; set; }
    }

    [Serializable]
    public class ChromaSDK
    {
        public static readonly Guid _id = new Guid("caff951e-acbc-48a1-a900-7b44cc61ec15");
        public bool GlobalEnabled { get; set; }
        public Device Device { get; set; }
        public List<ChromaApplication> ChromaApplications { get; set; } = new List<ChromaApplication>();
    }
}

namespace Contract.TestEffectLib
{
    [Serializable]
    public class TestEffect
    {
        public Device Device { get; set; }
        public uint RegionId { get; set; }
    }
}
