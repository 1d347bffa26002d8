// Stand-in for the host UI's lighting (switch-off) control: a plain control that tracks its load state.
using System.Windows.Controls;

namespace Ixtelin.Synapse3.Lighting
{
    public class LightingControl : UserControl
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
