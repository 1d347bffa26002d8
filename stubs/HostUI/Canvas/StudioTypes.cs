// Stand-in for the host UI's studio canvas types: LEDs, presets, effect regions and frames, settings, positions, device control interfaces.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtelin.Synapse3.Common;
using Newtonsoft.Json;

namespace Ixtelin.Synapse3.ButtonPresets
{
    public class DeviceLED
    {
        public DeviceLED(int row, int column, object effect) : this(row, column, effect, false, false)
        {
        }

        public DeviceLED(int row, int column, object effect, bool isSelected, bool isMapped)
        {
            Row = row;
            Column = column;
            Effect = effect;
            IsSelected = isSelected;
            IsMapped = isMapped;
        }

        public int Row { get; set; }
        public int Column { get; set; }
        public object Effect { get; set; }
        public bool IsSelected { get; set; }
        public bool IsMapped { get; set; }
    }

    public class Presets
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public List<DeviceLED> LEDs { get; set; } = new List<DeviceLED>();
    }
}

namespace Ixtelin.Synapse3.PresetGroups
{
    public class PresetGroup
    {
        public DeviceInfo PresetDevice { get; set; }
        public List<Ixtelin.Synapse3.ButtonPresets.Presets> PresetsList { get; set; } = new List<Ixtelin.Synapse3.ButtonPresets.Presets>();
    }
}

namespace Ixtelin.Synapse3.CS.Common
{
    public class ChromaColor
    {
        public byte Alpha { get; set; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsBlank { get; set; }
    }

    /// <summary>
    /// One LED cell of a device.
    /// </summary>
    public class DeviceCell
    {
        public int Row { get; set; }
        public int Col { get; set; }
    }

    /// <summary>
    /// One cell of a preview frame.
    /// </summary>
    public class FrameCell : DeviceCell
    {
        public ChromaColor Color { get; set; }
    }

    public class EffectRegion
    {
        public List<ChromaColor> Colors { get; set; } = new List<ChromaColor>();
        public bool RandomColor { get; set; }
    }

    public static class ChromaSettings
    {
        public static bool IsPreviewEnabled { get; set; }
    }

    /// <summary>
    /// A device's place on the canvas, in grid units.
    /// </summary>
    public class DevPos
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int Angle { get; set; }
    }
}

namespace Ixtelin.Synapse3.EffectPropertiesBase
{
    [Serializable]
    public class EffectPropertiesBase
    {
        /// <summary>
        /// Equal when the other is an effect of the same type with the same property values.
        /// </summary>
        public bool Compare(object other, bool compareSelection)
        {
            return other != null && other.GetType() == GetType() && JsonConvert.SerializeObject(other) == JsonConvert.SerializeObject(this);
        }
    }
}

namespace Ixtelin.Synapse3.ChromaStudio.ControlInterface
{
    /// <summary>
    /// What the studio canvas asks of a device control.
    /// </summary>
    public interface ControlInterface
    {
        List<object> GetProperties();
    }

    public interface IHueModule
    {
        void Rotate();
    }
}

namespace Ixtelin.Synapse3.ChromaStudio.ChromaUtilities
{
    public static class ChromaUtilities
    {
        public static object getDeepCopyProperties(object effect)
        {
            return System.ObjectExtensions.Copy(effect);
        }
    }
}

namespace Ixtelin.Synapse3.ChromaStudioViewModel
{
    public class ChromaStudioVM : ObservableObjectModel
    {
        public ObservableCollection<DeviceInfo> ChromaConnectedDevices { get; set; } = new ObservableCollection<DeviceInfo>();
    }
}

namespace Ixtelin.Synapse3.PreviewEffectUtilities
{
    public static class PreviewDelegate
    {
        /// <summary>
        /// Milliseconds between preview frames.
        /// </summary>
        public static int FrameTime = 33;
    }
}
