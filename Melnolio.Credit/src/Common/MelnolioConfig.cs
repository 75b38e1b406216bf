/*
 * Holds app-wide settings in static members: server hosts, the local database connection, app
 * identity values, device details and screen defaults. It also keeps the developer configuration
 * and a show counter that other code sets. Device details such as Imei, Model, OS and package name
 * are read again on every access, not cached. The identity fields are public static and can be
 * changed at runtime.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml;
using Melnolio.Credit.MelnolioCertificateTokenGen;
using Microsoft.Phone.Info;
using System.IO;
using System.Diagnostics;
using System.IO.IsolatedStorage;

namespace Melnolio.Credit.Common
{
    class MelnolioConfig
    {

         public const string HOST = "http://www.adwall.example/appscore4";
         public const string HOST_2 = "http://test.adwall.example:80/appscore4";

        /// <summary>
        /// The isostore: prefix places the database file in the app's isolated storage.
        /// </summary>
        public  const string DB_CONNECTION = "Data Source=isostore:/Melnolio.sdf";
        public static  string AppId = "7";
        public static  string AppSecret = "0123456789";
        public static string Imei
        {
            get
            {
                // Every read calls GetDeviceUniqueID again, which also writes a debug line each
                // time.
                return GetDeviceUniqueID();
            }
        }
        public static string Imsi = "123456789";
        public static string Model
        {
            // Model and DeviceModel both return the same DeviceName property.
            get { return DeviceExtendedProperties.GetValue("DeviceName").ToString();}
        }
        public static string AppPackageName
        { get {
            string t =  GetManifestAttribute("App", "ProductID");
            // The manifest ProductID is a GUID wrapped in braces. Dropping the first and last
            // character strips them, so "{abc}" becomes "abc".
            return t.Substring(1, t.Length - 2);
            } 
        }
        public static string DeviceManufacturer
        {
            get { return DeviceExtendedProperties.GetValue("DeviceManufacturer").ToString(); }
        }
        public static string DeviceOS
        {
            // Returns the full OS version string in URL-encoded form, not just the numbers.
            get { return System.Net.HttpUtility.UrlEncode(Environment.OSVersion.ToString()); }
        }
        public static string DeviceModel
        {
            get { return DeviceExtendedProperties.GetValue("DeviceName").ToString(); }
        }
        public static string Versoft = "wp_v1.0.1";
        public static string ChannelId = "0";
        public static string NetChannel = "0";
        public static string Net = "46003";

        /// <summary>
        /// These are fixed values and are not measured from the device.
        /// </summary>
        public static int ScreenWidth = 480;
        public static int ScreenHeight = 800;
        public static int ColorDepth = 24;
        public static bool TestMode = true; 
        

        /// <summary>
        /// 用来获取应用的属性列表表
        /// WMAppmanifest.xml是wp的应用属性表
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public static string GetManifestAttribute(string elementName, string attributeName)
        {
            //这是返回值 
            string result = null;
            try
            {
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                // XmlXapResolver resolves the relative name against the app package, so the
                // manifest is read from inside it.
                xmlReaderSettings.XmlResolver = new XmlXapResolver();
                using (XmlReader xmlReader = XmlReader.Create("WMAppManifest.xml", xmlReaderSettings))
                {
                    //ReadToDescendant 这方法是移动 当前节点到指定的匹配的元素节点
                    xmlReader.ReadToDescendant(elementName);
                    // When ReadToDescendant finds no matching element, the reader ends up past the
                    // content. IsStartElement is then false, and a FormatException names the
                    // missing element.
                    if (!xmlReader.IsStartElement())
                    {
                        throw new FormatException("WMAppManifest.xml is missing " + elementName);
                    }
                    // This is null when the element exists but lacks the attribute.
                    result = xmlReader.GetAttribute(attributeName);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }


        public static string GetDeviceUniqueID()
        {
            // This fallback is returned when the device does not expose DeviceUniqueId.
            string uniqueId = "melnolio-wp-test-1234567890";
           
            byte[] result = null;
           
            // check if the value exists
            object objPlatformId;
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out objPlatformId))
            {
                 result = (byte[])objPlatformId;

                 // The raw id bytes become lower-cased Base64. For example, bytes 01 02 03 give
                 // "AQID", which becomes "aqid".
                 string res = System.Convert.ToBase64String(result);


                 uniqueId = res.ToLower();
            }
            Debug.WriteLine("Imei :" + uniqueId);
            return uniqueId;
        }


        /// <summary>
        /// The show counter starts at 0 and changes only through the MaxFormShowSequence setter.
        /// </summary>
        private static int maxShowSequence;
        /// <summary>
        /// 手机展示积分墙的序列次数。（指用户在手机上点击积分墙，就算1次。）
        /// </summary>
        public static int MaxFormShowSequence
        {
            get { return maxShowSequence; }
            set { maxShowSequence = value; }
        }
        /// <summary>
        /// 手机系统的版本号.
        /// </summary>
        public static string SysVer
        {
            get
            {
                // Only the major and minor parts are kept, so OS version 7.10.7720.68 gives
                // "7.10".
                return Environment.OSVersion.Version.Major + "."
                       + Environment.OSVersion.Version.Minor;
            }
        }

        /// <summary>
        /// This stays null until something assigns it, so readers must not assume a value is
        /// present.
        /// </summary>
        private static DevUserConfig devUserConfig;
        /// <summary>
        /// 开发者正正配置.
        /// </summary>
        public static DevUserConfig DevUserConfig
        {
            get { return devUserConfig; }
            set { devUserConfig = value; }
        }

        
    }
}
