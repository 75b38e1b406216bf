// Stand-in for the phone's Microsoft.Phone.Info.DeviceExtendedProperties: the stand-in device's name, maker and unique id (made once, kept in the isolated store).
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        private const string IdFile = "DeviceUniqueId";
        private static readonly Lazy<byte[]> uniqueId = new Lazy<byte[]>(LoadUniqueId);

        public static object GetValue(string propertyName)
        {
            object value;
            if (!TryGetValue(propertyName, out value)) throw new ArgumentOutOfRangeException(nameof(propertyName));
            return value;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            switch (propertyName)
            {
                // These are fixed values, whatever the machine.
                case "DeviceName": propertyValue = "SI-7100"; return true;
                case "DeviceManufacturer": propertyValue = "StandIn"; return true;
                case "DeviceUniqueId": propertyValue = uniqueId.Value.Clone(); return true;
                default: propertyValue = null; return false;
            }
        }

        private static byte[] LoadUniqueId()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                byte[] id = new byte[20];
                if (store.FileExists(IdFile))
                {
                    using (Stream stream = store.OpenFile(IdFile, FileMode.Open, FileAccess.Read)) stream.ReadExactly(id);
                    return id;
                }
                // The id is random and kept in the store, so a cleared store gives a new id; on
                // the phone, the id stays with the device.
                RandomNumberGenerator.Fill(id);
                using (Stream stream = store.OpenFile(IdFile, FileMode.Create, FileAccess.Write)) stream.Write(id);
                return id;
            }
        }
    }
}
