// Stand-in for the host UI's hub client of the service's lighting previews: answers the last frame published for a device.
using System.Collections.Generic;
using System.Threading.Tasks;
using Contract.Common;
using Ixtelin.Synapse3.CS.Common;

namespace Ixtelin.Synapse3.Common
{
    public class LightingsHub
    {
        private static readonly LightingsHub instance = new LightingsHub();
        private readonly Dictionary<string, List<FrameCell>> frames = new Dictionary<string, List<FrameCell>>();

        public static LightingsHub Instance()
        {
            return instance;
        }

        /// <summary>
        /// The hub's receive side: keeps the frame the service sent for the device's region.
        /// </summary>
        public void OnFrame(Device device, List<FrameCell> frame)
        {
            lock (frames)
                frames[device.Product_ID + "/" + device.RegionId] = frame;
        }

        /// <summary>
        /// The last frame of the device's region; null when none has arrived.
        /// </summary>
        public Task<List<FrameCell>> GetFrame(Device device)
        {
            List<FrameCell> frame;
            lock (frames)
                frames.TryGetValue(device.Product_ID + "/" + device.RegionId, out frame);
            return Task.FromResult(frame);
        }
    }
}
