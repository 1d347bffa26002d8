// Stand-in for the host service's Common.ProfileLib library: the profile and stored-feature resolver shapes.
using Contract.Common;

namespace Common.ProfileLib
{
    public interface IProfileResolver
    {
        bool Count(Device device, ref int item);
        bool GetAt(int index, ref Profile item);
        bool Rename(Profile item);
        bool Duplicate(ref Profile item);
        bool Import(ref Profile item);
    }

    /// <summary>
    /// A stored feature; Id is the product it serves, 0 for the default.
    /// </summary>
    public interface IDataFeatureResolver<T> : Common.Configurator.IFeatureResolver<T>
    {
        uint Id { get; }
    }

    public interface IDataProfileResolver : IProfileResolver, IDataFeatureResolver<Profile>
    {
    }
}
