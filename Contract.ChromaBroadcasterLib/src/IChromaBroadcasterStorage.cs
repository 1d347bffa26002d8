/*
 * Contract for saving ChromaSDKData and deleting everything saved, each reporting success.
 */
namespace Contract.ChromaBroadcasterLib
{
    public interface IChromaBroadcasterStorage
    {
        bool Save(ChromaSDKData data);
        bool DeleteAll();
    }
}
