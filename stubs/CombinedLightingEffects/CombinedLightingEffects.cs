// Stand-in for the host UI's combined lighting effects control: a plain control that counts its loads.
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CombinedLightingEffects
{
    public class CombinedLightingEffects : UserControl
    {
        public bool IsActive { get; private set; }

        public void OnLoad()
        {
            IsActive = true;
        }

        public void Unload()
        {
            IsActive = false;
        }
    }
}
