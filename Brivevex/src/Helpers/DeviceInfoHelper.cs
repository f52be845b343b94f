/*
 * Gathers hardware, OS, network, screen, storage, audio and location details of the local Windows
 * machine, and can also change the volume and save a screenshot. Most getters query WMI through
 * ManagementObjectSearcher or enumerate network interfaces, then keep the result in a public
 * static field so later calls skip the work; GetFreeSpaceStorage and the IP and screen getters do
 * not cache. GetDeviceInfo calls every getter, groups the values into nested dictionaries and
 * serializes them to JSON, so its first call fills the caches. The two volume methods share one
 * lazily fetched default playback device, and CaptureCurrentScreen writes a JPEG and returns its
 * path.
 */
using AudioSwitcher.AudioApi.CoreAudio;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.Drawing;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows;

namespace Brivevex.Helpers
{
    class DeviceInfoHelper
    {
        /// <summary>
        /// Shared by GetCurrentSystemVolume and SetSystemVolume. It stays null until one of them
        /// finds a default playback device, and while it is null each of their calls tries the
        /// lookup again.
        /// </summary>
        public static CoreAudioDevice defaultPlaybackDevice = null;
        /// <summary>
        /// Cache fields. string.Empty, or 0 for the long fields, means not yet read, so a getter
        /// whose query finds nothing leaves the field unset and queries again on its next call.
        /// Being public and static, any code can overwrite them and so change what the getters
        /// return.
        /// </summary>
        public static string CPUSerialNo = string.Empty;
        public static string CPUManufacturer = string.Empty;
        public static string CPUName = string.Empty;
        public static string ComputerModel = string.Empty;
        public static string OSName = string.Empty;
        public static string OSArchitecture = string.Empty;
        public static string GraphicCardName = string.Empty;
        public static string LocalStorage = string.Empty;
        public static long TotalStorage = 0;
        public static long RAM = 0;
        public static string ActivePhysicalAddress = string.Empty;
        public static string EthernetPhysicalAddress = string.Empty;
        public static string WirelessPhysicalAddress = string.Empty;

        /// <summary>
        /// Returns SerialNumber from the first Win32_SystemEnclosure row. A null property is stored
        /// as null, which differs from string.Empty, so later calls return null without querying. A
        /// ManagementException yields string.Empty and caches nothing.
        /// </summary>
        public static string GetCPUSerialNo()
        {
            if (CPUSerialNo != string.Empty)
            {
                return CPUSerialNo;
            }

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_SystemEnclosure"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        // Only the first row is read, because the return inside the loop ends the
                        // method after it.
                        foreach (ManagementObject info in information)
                        {
                            CPUSerialNo = info["SerialNumber"]?.ToString();
                            return CPUSerialNo;
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Same pattern as GetCPUSerialNo, reading Manufacturer from the first
        /// Win32_SystemEnclosure row.
        /// </summary>
        public static string GetCPUManufacturer()
        {
            if (CPUManufacturer != string.Empty)
            {
                return CPUManufacturer;
            }

            try 
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Manufacturer FROM Win32_SystemEnclosure"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            CPUManufacturer = info["Manufacturer"]?.ToString();
                            return CPUManufacturer;
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads Name from the first Win32_Processor row only, so on a machine with several
        /// processors the later ones are ignored.
        /// </summary>
        public static string GetCPUName()
        {
            if (CPUName != string.Empty)
            {
                return CPUName;
            }

            try 
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_Processor"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            CPUName = info["Name"]?.ToString();
                            return CPUName;
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads Model from the first Win32_ComputerSystem row and caches it like the other string
        /// getters.
        /// </summary>
        public static string GetComputerModel()
        {
            if (ComputerModel != string.Empty)
            {
                return ComputerModel;
            }

            try 
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Model FROM Win32_ComputerSystem"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            ComputerModel = info["Model"]?.ToString();
                            return ComputerModel;
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Caption of the first Win32_OperatingSystem row, cached after the first successful read.
        /// </summary>
        public static string GetOSName()
        {
            if (OSName != string.Empty)
            {
                return OSName;
            }

            try 
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            OSName = info["Caption"]?.ToString();
                            return OSName;
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// OSArchitecture of the first Win32_OperatingSystem row, exactly as WMI reports it, cached
        /// like the other string getters.
        /// </summary>
        public static string GetOSArchitecture()
        {
            if (OSArchitecture != string.Empty)
            {
                return OSArchitecture;
            }   

            try 
            {
                using (var searcher = new ManagementObjectSearcher("SELECT OSArchitecture FROM Win32_OperatingSystem"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            OSArchitecture = info["OSArchitecture"]?.ToString();
                            return OSArchitecture;
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the first Win32_VideoController row is used, so with several adapters the name
        /// depends on the order in which WMI returns them.
        /// </summary>
        public static string GetGraphicCardName()
        {
            if (GraphicCardName != string.Empty)
            {
                return GraphicCardName;
            }

            try 
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_VideoController"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            GraphicCardName = info["Name"]?.ToString();
                            return GraphicCardName;
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds one string for all logical disks, each written as
        /// Drive[id]Size[bytes]FreeSpace[bytes] followed by a space. For example, C: with Size 500
        /// and FreeSpace 200 gives "Drive[C:]Size[500]FreeSpace[200] ". A null property shows as
        /// empty brackets.
        /// </summary>
        public static string GetLocalStorage()
        {
            if (LocalStorage != string.Empty)
            {
                return LocalStorage;
            }

            try 
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            var driveName = info["DeviceID"]?.ToString();
                            var freeSpace = info["FreeSpace"]?.ToString();
                            var totalSpace = info["Size"]?.ToString();

                            // Appends straight into the cache field, which works only because the
                            // method returns early once the field is non-empty. Text added before
                            // an exception stays in the field and is returned by the next call.
                            LocalStorage += "Drive[" + driveName + "]" +
                                "Size[" + totalSpace + "]" +
                                "FreeSpace[" + freeSpace + "] ";
                        }
                        // With no disks the field stays empty, so string.Empty is returned and the
                        // next call queries again.
                        return LocalStorage;
                    }
                }
            }
            catch (ManagementException ex)
            {
                
            }

            return string.Empty;
        }

        /// <summary>
        /// Sums Size over all logical disks, counting a null Size as 0; for example, disks of 500
        /// and 250 bytes give 750. The sum is added straight into the cache field, and the cached
        /// value is reused only when it is positive.
        /// </summary>
        public static long GetTotalStorage()
        {
            if (TotalStorage > 0)
            {
                return TotalStorage;
            }

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            TotalStorage += long.Parse(info["Size"]?.ToString() ?? "0");
                        }
                        return TotalStorage;
                    }
                }
            }
            catch (ManagementException ex)
            {

            }

            return 0;
        }

        /// <summary>
        /// Not cached, so each call queries WMI again. Disks with a null Size are skipped before
        /// FreeSpace is parsed, which keeps sizeless drives out of the total; for example, C: with
        /// 200 bytes free plus a sizeless drive gives 200.
        /// </summary>
        public static long GetFreeSpaceStorage()
        {
            long FreeSpace = 0;


            try
            {
                // The stacked using statements and the foreach share one scope, so the searcher
                // and the collection are disposed after the loop ends.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk"))
                using (ManagementObjectCollection information = searcher.Get())
                foreach (ManagementObject queryObj in information)
                {
                    if (queryObj.Properties["Size"].Value != null)
                    {
                        FreeSpace += long.Parse(queryObj.Properties["FreeSpace"].Value.ToString());
                    }
                }
            }
            catch (ManagementException ex)
            {

            }

            return FreeSpace;
        }

        /// <summary>
        /// Adds the Capacity of each Win32_PhysicalMemory module into the cache field; for example,
        /// two 8589934592-byte modules give 17179869184. Returns 0 when a ManagementException is
        /// caught.
        /// </summary>
        public static long GetRam()
        {
            if (RAM > 0)
            {
                return RAM;
            }

            try 
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        foreach (ManagementObject info in information)
                        {
                            RAM += long.Parse(info["Capacity"]?.ToString());                           
                        }

                        return RAM;
                    }
                }
            }
            catch (ManagementException ex)
            {

            }

            return 0;
        }

        /// <summary>
        /// Checks every interface that is up and whose description contains none of Virtual, Pseudo
        /// or Bluetooth, a case-sensitive test. Each match overwrites the field, so the last match
        /// in enumeration order wins. PhysicalAddress.ToString gives hex digits with no separators,
        /// such as 001A2B3C4D5E, unlike the colon form of the Ethernet and wireless getters.
        /// </summary>
        public static string GetActivePhysicalAddress()
        {
            if (ActivePhysicalAddress != string.Empty)
            {
                return ActivePhysicalAddress;
            }

            try {
                foreach (System.Net.NetworkInformation.NetworkInterface n in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up && 
                        !n.Description.Contains("Virtual") && 
                        !n.Description.Contains("Pseudo") &&
                        !n.Description.Contains("Bluetooth"))
                    {
                        ActivePhysicalAddress = n.GetPhysicalAddress().ToString();
                    }
                }
            }
            catch (ManagementException ex)
            {

            }

            // With no match the field stays empty, so the next call scans the interfaces again.
            return ActivePhysicalAddress;
        }

        /// <summary>
        /// Takes the first Ethernet-type interface that passes the same description filters,
        /// whether or not it is up. Its bytes are formatted as colon-separated hex: BitConverter
        /// joins them with hyphens, which Replace turns into colons, so 00-1A-2B-3C-4D-5E becomes
        /// 00:1A:2B:3C:4D:5E.
        /// </summary>
        public static string GetEthernetPhysicalAddress()
        {
            if (EthernetPhysicalAddress != string.Empty)
            {
                return EthernetPhysicalAddress;
            }

            try
            {
                foreach (var item in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (item.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet && 
                        !item.Description.Contains("Virtual") && 
                        !item.Description.Contains("Pseudo") &&
                        !item.Description.Contains("Bluetooth"))
                    {
                        EthernetPhysicalAddress = BitConverter.ToString(item.GetPhysicalAddress().GetAddressBytes()).Replace("-", ":");
                        return EthernetPhysicalAddress;
                    }
                }
            }
            catch (ManagementException ex)
            {

            }

            return string.Empty;
        }

        /// <summary>
        /// Same as GetEthernetPhysicalAddress, but for Wireless80211 interfaces. It returns
        /// string.Empty and caches nothing when no interface matches.
        /// </summary>
        public static string GetWirelessPhysicalAddress()
        {
            if (WirelessPhysicalAddress != string.Empty)
            {
                return WirelessPhysicalAddress;
            }

            try
            {
                foreach (var item in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (item.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 && 
                        !item.Description.Contains("Virtual") && 
                        !item.Description.Contains("Pseudo") &&
                        !item.Description.Contains("Bluetooth"))
                    {
                        WirelessPhysicalAddress = BitConverter.ToString(item.GetPhysicalAddress().GetAddressBytes()).Replace("-", ":");
                        return WirelessPhysicalAddress;
                    }
                }
            }
            catch (ManagementException ex)
            {

            }

            return string.Empty;
        }

        /// <summary>
        /// Resolves the local host name through DNS and keeps the last IPv4 address in the result,
        /// so with several adapters only one address is reported. Not cached; returns string.Empty
        /// when there is none.
        /// </summary>
        public static string GetIPAddressV4()
        {
            string IPAddress = string.Empty; ;
            try
            {
                // Get host Address for Ipv4
                foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        //InterNetwork indicates that an IPv4 address is expected 
                        // when a Socket connects to an endpoint  
                            IPAddress = ip.MapToIPv4().ToString();
                    }
                }
            }
            catch (ManagementException ex)
            {

            }

            return IPAddress;
        }

        /// <summary>
        /// Same as GetIPAddressV4, but keeps the last IPv6 address; MapToIPv6 leaves an address
        /// that is already IPv6 unchanged.
        /// </summary>
        public static string GetIPAddressV6()
        {
            string IPAddress = string.Empty; ;
            try
            {
                // Get host Address for Ipv6
                foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        //InterNetworkV6 indicates that an IPv6 address is expected 
                        // when a Socket connects to an endpoint  
                            IPAddress = ip.MapToIPv6().ToString();
                    }
                }
            }
            catch (ManagementException ex)
            {

            }

            return IPAddress;
        }

        /// <summary>
        /// WorkArea is the primary screen minus the taskbar, measured in WPF device-independent
        /// units, so it can differ from the pixel size under display scaling. The double is
        /// formatted with the current culture.
        /// </summary>
        public static string GetScreenWidth()
        {
            return SystemParameters.WorkArea.Width.ToString();
        }

        /// <summary>
        /// Height of the same work area, in the same units and with the same formatting.
        /// </summary>
        public static string GetScreenHeight()
        {
            return SystemParameters.WorkArea.Height.ToString();
        }
        
        /// <summary>
        /// Fetches the default playback device on first use and keeps it in the shared field. If
        /// there is none, the controller is disposed, "0" is returned and the next call tries
        /// again. Otherwise the device volume is returned as text.
        /// </summary>
        public static string GetCurrentSystemVolume()
        {
            if (defaultPlaybackDevice == null)
            {
                CoreAudioController controller = new CoreAudioController();
                defaultPlaybackDevice = controller.DefaultPlaybackDevice;
                if (defaultPlaybackDevice == null)
                {
                    controller.Dispose();
                }
            }

            if (defaultPlaybackDevice == null)
            {
                return "0";
            }

            return defaultPlaybackDevice.Volume.ToString();
        }

        /// <summary>
        /// When no default device exists, it returns before parsing, so the text is ignored.
        /// Otherwise int.Parse runs, so text such as "40.5" or an empty string throws
        /// FormatException and null throws ArgumentNullException.
        /// </summary>
        public static void SetSystemVolume(string volume)
        {
            if (defaultPlaybackDevice == null)
            {
                CoreAudioController controller = new CoreAudioController();
                defaultPlaybackDevice = controller.DefaultPlaybackDevice;
                if (defaultPlaybackDevice == null)
                {
                    controller.Dispose();
                }
            }

            if (defaultPlaybackDevice == null)
            {
                return;
            }

            defaultPlaybackDevice.Volume = int.Parse(volume);
        }

        /// <summary>
        /// Builds a dictionary in which build, network, screen, memory and location are nested
        /// dictionaries, alongside flat keys such as volume, platform and the version keys. It
        /// returns this as one JSON object, for example
        /// {"build":{"CPU_SERIALNO":...},...,"platform":"windows",...}. playing_campaign appears
        /// only when a UUID is passed.
        /// </summary>
        public static string GetDeviceInfo(string currentCampaignShowingUUID = null)
        {
            Dictionary<string, Object> deviceInfo = new Dictionary<string, Object>();
            Dictionary<string, Object> buildInfo = new Dictionary<string, Object>();
            Dictionary<string, Object> networkInfo = new Dictionary<string, Object>();
            Dictionary<string, Object> screenInfo = new Dictionary<string, Object>();
            Dictionary<string, Object> memoryInfo = new Dictionary<string, Object>();
            Dictionary<string, Object> locationInfo = new Dictionary<string, Object>();

            // Each key is added once, and Dictionary.Add throws on a duplicate, so a new key must
            // not repeat an existing one in the same dictionary.
            buildInfo.Add("CPU_SERIALNO", GetCPUSerialNo());
            buildInfo.Add("CPU_MANUFACTURER", GetCPUManufacturer());
            buildInfo.Add("CPU_NAME", GetCPUName());
            buildInfo.Add("COMPUTER_MODEL", GetComputerModel());
            buildInfo.Add("OS_NAME", GetOSName());
            buildInfo.Add("OS_ARCHITECTURE", GetOSArchitecture());
            buildInfo.Add("GRAPHICCARD_NAME", GetGraphicCardName());

            networkInfo.Add("MAC_WLAN0", GetWirelessPhysicalAddress());
            networkInfo.Add("MAC_ETH0", GetEthernetPhysicalAddress());
            networkInfo.Add("IPV4", GetIPAddressV4());
            networkInfo.Add("IPV6", GetIPAddressV6());

            screenInfo.Add("width", GetScreenWidth());
            screenInfo.Add("height", GetScreenHeight());

            // Byte totals are turned into text by UtilityHelper.FormatBytes. The external size
            // keys are always sent as empty strings, and volume_max, platform and is_root are
            // fixed strings.
            memoryInfo.Add("total_internal_size", UtilityHelper.FormatBytes(GetTotalStorage()));
            memoryInfo.Add("free_internal_size", UtilityHelper.FormatBytes(GetFreeSpaceStorage()));
            memoryInfo.Add("total_external_size", "");
            memoryInfo.Add("free_external_size", "");
            memoryInfo.Add("ram", UtilityHelper.FormatBytes(GetRam()));

            // Values are read from BrivevexConfig at call time, so the JSON carries whatever
            // location that class holds at that moment.
            locationInfo.Add("latitude", BrivevexConfig.geoLatitude);
            locationInfo.Add("longitude", BrivevexConfig.geoLongitude);
            locationInfo.Add("updated", BrivevexConfig.geoLastUpdated);

            deviceInfo.Add("build", buildInfo);
            deviceInfo.Add("network", networkInfo);
            deviceInfo.Add("screen", screenInfo);
            deviceInfo.Add("memory", memoryInfo);
            deviceInfo.Add("location", locationInfo);
            deviceInfo.Add("volume", GetCurrentSystemVolume());
            deviceInfo.Add("volume_max", "100");
            deviceInfo.Add("platform", "windows");
            deviceInfo.Add("is_root", "1");
            // APP_VERSION is the assembly version. VERSION_NAME below is the ClickOnce deployment
            // version when the app is network-deployed, and "DEV" otherwise.
            deviceInfo.Add("APP_VERSION", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            Console.WriteLine("APP VERSION: {0}", Assembly.GetExecutingAssembly().GetName().Version.ToString());

            if (ApplicationDeployment.IsNetworkDeployed)
            {
                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;
                deviceInfo.Add("VERSION_NAME", ad.CurrentVersion.ToString());
                Console.WriteLine("VERSION NAME: {0}", ad.CurrentVersion.ToString());
            }
            else
            {
                deviceInfo.Add("VERSION_NAME", "DEV");
                Console.WriteLine("VERSION NAME: DEV");
            }

            if (currentCampaignShowingUUID != null)
            {
                deviceInfo.Add("playing_campaign", currentCampaignShowingUUID);
            }

            return JsonConvert.SerializeObject(deviceInfo);
        }

        /// <summary>
        /// Frees the GDI bitmap handle created by GetHbitmap, which the garbage collector does not
        /// release.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Copies a screen region of the player's configured width and height into a bitmap,
        /// converts it to a WPF BitmapSource and saves it as a JPEG at quality 100. The path is
        /// SCREENSHOT_DIRECTORY and screenshot.JPG joined by plain concatenation, so the directory
        /// string must end with a separator, and each call overwrites the previous file.
        /// </summary>
        public static string CaptureCurrentScreen()
        {
            System.Windows.Media.Imaging.BitmapSource source;

            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(BrivevexConfig.player.screen_size_width, BrivevexConfig.player.screen_size_height))
            {

                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {

                    // Copies from screen coordinates (0,0) into the bitmap's own origin, covering
                    // the full bitmap size.
                    graphics.CopyFromScreen(new System.Drawing.Point(0, 0),
                                        System.Drawing.Point.Empty, bitmap.Size);

                    // The BitmapSource is created from the handle before DeleteObject runs. The
                    // handle must be deleted on every call, or GDI handles accumulate.
                    IntPtr hBitmap = bitmap.GetHbitmap();
                    source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(hBitmap);

                }
            }

            string jpgPath = BrivevexConfig.SCREENSHOT_DIRECTORY + "screenshot.JPG";

            var encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(source));
            encoder.QualityLevel = 100;
            // File.Create replaces any existing file. The stream is closed before the path is
            // returned, so the caller can open the file.
            using (var stream = System.IO.File.Create(jpgPath))
            {
                encoder.Save(stream);
            }

            return jpgPath;
        }
    }
}
