// Stand-in for the host UI's constants and region names.
namespace Ixtelin.Synapse3.Common
{
    public static class Constants
    {
        public const string IXTELIN_CHROMABROADCASTER_MODULE = "IXTELIN_CHROMABROADCASTER_MODULE";
    }

    public enum MouseRegionsTypes
    {
        GESTURE_LEFT
    }
}
