// Stand-in for the host service's configurator commands: one feature operation on one product's configurator.
using Common.Configurator;
using Common.ProfileLib;
using Contract.Common;

namespace ServiceHost
{
    public enum FeatureOperation { Add, Get, Set, Delete, Rename, Duplicate, Import }

    /// <summary>
    /// Runs on the configurator of the given product; Item holds what the resolver gave back.
    /// </summary>
    public class ConfiguratorCommand<TFeature> : IConfiguratorCommand<TFeature, bool>
    {
        private readonly uint _productId;
        private readonly FeatureOperation _operation;

        public ConfiguratorCommand(uint productId, FeatureOperation operation, TFeature item)
        {
            _productId = productId;
            _operation = operation;
            Item = item;
        }

        public TFeature Item { get; private set; }

        public bool Result { get; private set; }

        public string Error { get; private set; }

        public bool CanExecute(BaseConfigurator configurator)
        {
            return configurator.DeviceInstance?.Product_ID == _productId;
        }

        public void Execute(IFeatureResolver<TFeature> resolver)
        {
            if (resolver == null)
            {
                Error = typeof(TFeature).Name + " is not supported";
                return;
            }

            TFeature item = Item;
            Profile profile = item as Profile;
            IProfileResolver profiles = resolver as IProfileResolver;
            switch (_operation)
            {
                case FeatureOperation.Add: Result = resolver.Add(ref item); break;
                case FeatureOperation.Get: Result = resolver.Get(ref item); break;
                case FeatureOperation.Set: Result = resolver.Set(item); break;
                case FeatureOperation.Delete: Result = resolver.Delete(item); break;
                case FeatureOperation.Rename: Result = profiles.Rename(profile); break;
                case FeatureOperation.Duplicate: Result = profiles.Duplicate(ref profile); item = (TFeature)(object)profile; break;
                case FeatureOperation.Import: Result = profiles.Import(ref profile); item = (TFeature)(object)profile; break;
            }
            Item = item;
            if (!Result)
                Error = _operation + " " + typeof(TFeature).Name + " failed";
        }
    }
}
