// Stand-in for the maker's device-info SDK (GiftDeviceInfo): the fetch succeeds at once, the device id is
// made once and kept in the data folder, the channel and language are fixed.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace GiftDeviceInfo
{
    public static class GiftDeviceCommonInfoFetcher
    {
        private static string s_DeviceId;

        public static void StartFetch(Action<bool> done)
        {
            if (done != null)
            {
                done(true);
            }
        }

        /// <summary>
        /// A stable id: read from (or written to) device_id.txt in Player.DataPath; without a data folder,
        /// one made for this process.
        /// </summary>
        public static string DeviceId()
        {
            if (s_DeviceId == null)
            {
                string dir = Player.DataPath;
                string file = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, "device_id.txt");
                if (file != null && File.Exists(file))
                {
                    s_DeviceId = File.ReadAllText(file).Trim();
                }
                if (string.IsNullOrEmpty(s_DeviceId))
                {
                    s_DeviceId = "standin-" + Guid.NewGuid().ToString("N");
                    if (file != null)
                    {
                        Directory.CreateDirectory(dir);
                        File.WriteAllText(file, s_DeviceId);
                    }
                }
            }
            return s_DeviceId;
        }

        public static string UmengChannelString()
        {
            return "standin";
        }

        public static string LocalLanguageCode()
        {
            return "en";
        }
    }
}
