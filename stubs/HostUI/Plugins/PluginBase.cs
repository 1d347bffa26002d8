// Stand-in for the host UI's plug-in base class and plug-in model.
using System.Windows.Controls;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.Configurator.Plugins
{
    public abstract class PluginBase
    {
        public PluginModel GetSetPluginModel { get; set; } = new PluginModel();

        public abstract UserControl GetUiContent();

        public virtual void OnPluginStart()
        {
        }

        public virtual void OnPluginStop()
        {
        }
    }
}

namespace Ixtelin.Synapse3.Model
{
    public class PluginModel
    {
    }

    public class LightingModel
    {
    }
}

namespace Ixtelin.Synapse3.DynamicTabMenu
{
    /// <summary>
    /// What the host's navigation sets on a plug-in page.
    /// </summary>
    public interface CommonNavigationalPropertiesInterface
    {
        int IsBackForward { get; set; }
        int SelectedTab { set; }
    }
}
