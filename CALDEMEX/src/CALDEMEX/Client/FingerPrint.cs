/*
 * Builds a machine fingerprint from WMI hardware properties and hashes it. GetFingerprint computes
 * the result once and caches it in a static field. ComputeFingerprint calls
 * CollectFingerprintData, which assembles two labelled text layouts from the hardware helpers,
 * then hashes each layout with SHA-256 into lowercase hex. The helpers used for the fingerprint
 * all go through GetWmiValue, which reads only the first instance of a WMI class.
 * IsValidEnvironment combines a virtual-machine heuristic on WMI strings with BIOS and UUID
 * checks, and re-queries WMI each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace CALDEMEX.Client
{
    internal sealed class FingerPrint
    {
        /// <summary>
        /// Null until the first GetFingerprint call. After that the same instance is returned for
        /// the rest of the process, so any change made to its lists is seen by later callers.
        /// </summary>
        private static Fingerprinting.FingerprintData cachedFingerprint;
        public static Fingerprinting.FingerprintData GetFingerprint()
        {
            if (cachedFingerprint == null)
            {
                cachedFingerprint = ComputeFingerprint();
            }
            return cachedFingerprint;
        }

        public static Fingerprinting.FingerprintData CollectFingerprintData()
        {
            Fingerprinting.FingerprintData data = new Fingerprinting.FingerprintData();
            string cPU = "HOSTNAME >> " + GetHostName();
            string tMAC = "\nCPU >> " + GetCpuId();
            string uUID = "\nBIOS >> " + GetBiosId();
            string hD = "\nBASE >> " + GetBaseBoardId();
            string hOSTNAME = "\nDISK >> " + GetDiskId();
            string bIOS = "\nVIDEO >> " + GetVideoId();
            string @base = "\nUUID >> " + GetUuid();
            string baseBoard = "\nBIOS >> " + GetShortBiosId();
            string cpuSorted = "\nCPU >> " + GetSortedCpuId();
            // Full layout in HOSTNAME, CPU, BIOS, BASE, DISK, VIDEO, UUID order. Reordering or
            // relabelling any piece changes the hash for every machine.
            string strAllFingerPrint = cPU + tMAC + uUID + hD + hOSTNAME + bIOS + @base;
            // Shorter layout with the sorted-instance CPU, the short BIOS id, the base board and
            // the UUID. It leaves out the host name, disk and video.
            string strAllFingerPrintAlt1 = cpuSorted + baseBoard + hD + @base;

            // The full layout goes in at index 0 and the short one at index 1. ComputeFingerprint
            // hashes them in list order, so AllFingerprintVersionsHashed uses the same indexes.
            data.AllFingerprintVersionsRaw.Add(strAllFingerPrint);
            data.AllFingerprintVersionsRaw.Add(strAllFingerPrintAlt1);
            // The primary fingerprint is the short layout, not the full one.
            data.FingerprintRaw = strAllFingerPrintAlt1;
            return data;
        }

        public static Fingerprinting.FingerprintData ComputeFingerprint()
        {
            Fingerprinting.FingerprintData data = CollectFingerprintData();
            // SHA-256 gives 32 bytes, which ToHexString turns into 64 uppercase hex characters;
            // they are lowercased here.
            data.FingerprintHash = HashString(data.FingerprintRaw).ToLower();
            foreach (string current in data.AllFingerprintVersionsRaw)
            {
                data.AllFingerprintVersionsHashed.Add(HashString(current).ToLower());
            }
            return data;
        }

        /// <summary>
        /// returns false if not a valid environment
        /// </summary>

        public static bool IsValidEnvironment
        {
            get
            {
                // True unless the machine looks virtual, its BIOS id lacks the amazonec2 text and
                // its UUID is empty. Each term runs fresh WMI queries, so nothing is cached
                // between reads.
                return !IsVirtualMachine() || IsAmazonEc2() || (IsVirtualMachine() && !string.IsNullOrEmpty(GetUuid()));
            }
        }

        private static bool IsAmazonEc2()
        {
            // When the system manufacturer contains Microsoft, GetBiosId returns a fixed marker,
            // so this check is false on those systems.
            string biosId = GetBiosId();
            return biosId.ToLower().Contains("amazonec2");
        }

        private static string HashString(string value)
        {
            var sHA256CryptoServiceProvider = new System.Security.Cryptography.SHA256CryptoServiceProvider(
                );
            // ASCIIEncoding turns each non-ASCII character into '?', so values that differ only in
            // such characters hash the same.
            byte[] bytes = new System.Text.ASCIIEncoding().GetBytes(value);
            return ToHexString(sHA256CryptoServiceProvider.ComputeHash(bytes));
        }

        /// <summary>
        /// Writes two uppercase, zero-padded digits per byte; for example, bytes 0x0A and 0xFF give
        /// "0AFF".
        /// </summary>
        private static string ToHexString(byte[] bytes)
        {
            string hex = string.Empty;
            for (int i = 0; i < bytes.Length; i++)
            {
                hex += $"{bytes[i]:X2}";
            }
            return hex;
        }

        /// <summary>
        /// Reports a VM when the system manufacturer or BIOS serial contains VMWare, the model
        /// contains Virtual, or the BIOS version contains Xen or equals one of two exact strings.
        /// Every match here is ordinal and case-sensitive.
        /// </summary>
        private static bool IsVirtualMachine()
        {
            string manufacturer = GetWmiValue("Win32_ComputerSystem", false, new string[]
            {
                "Manufacturer"
            });
            string model = GetWmiValue("Win32_ComputerSystem", false, new string[]
            {
                "Model"
            });
            string biosVersion = GetWmiValue("Win32_Bios", false, new string[]
            {
                "Version"
            });
            string biosSerialNumber = GetWmiValue("Win32_Bios", false, new string[]
            {
                "SerialNumber"
            });
            return manufacturer.Contains("VMWare") || model.Contains("Virtual") || biosSerialNumber.Contains("VMWare") || biosVersion.Contains("Xen") || biosVersion == "A M I" || biosVersion == "VRTUAL";
        }

        /// <summary>
        /// Looks first in HKLM for PhysicalHostName, then in HKCU for ViewClient_Machine_Name. It
        /// returns the first non-empty value it finds, or an empty string if neither source has
        /// one.
        /// </summary>
        private static string GetPhysicalHostName()
        {
            // On a 64-bit OS the 64-bit view is opened even from a 32-bit process, so the native
            // keys are read rather than the redirected ones.
            RegistryKey localMachineKey =
                RegistryKey.OpenBaseKey(
                    RegistryHive.LocalMachine,
                    (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32));
            RegistryKey currentUserKey =
                RegistryKey.OpenBaseKey(
                    RegistryHive.CurrentUser,
                    (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32));
            string hostName = string.Empty;
            try
            {
                // OpenSubKey returns null for a missing key, so any missing step throws
                // NullReferenceException. The empty catch then falls through to the next source.
                hostName =
                    localMachineKey.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Virtual Machine").OpenSubKey
                        ("Guest").OpenSubKey("Parameters").GetValue("PhysicalHostName", string.Empty).ToString();
                if (!string.IsNullOrEmpty(hostName))
                {
                    return hostName;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                hostName = currentUserKey.OpenSubKey("Volatile Environment").GetValue("ViewClient_Machine_Name",
                    string.Empty).ToString();
                if (!string.IsNullOrEmpty(hostName))
                {
                    return hostName;
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Scans every instance for the first one whose conditionProperty prints as "True", which
        /// is how a WMI boolean true converts to text, and returns that instance's propertyName
        /// value. Without such a match it returns an empty string.
        /// </summary>
        private static string GetWmiValueWhere(string className, string propertyName, string conditionProperty)
        {
            string result = "";
            foreach (ManagementObject managementObject in new ManagementClass(className).GetInstances())
            {
                if (managementObject[conditionProperty].ToString() == "True" && result == "")
                {
                    foreach (PropertyData current in managementObject.Properties)
                    {
                        if (current.Name.Equals(propertyName))
                        {
                            return managementObject[propertyName].ToString();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one value from the first instance of a WMI class only; other instances, such as a
        /// second processor or disk, are ignored.
        /// </summary>
        private static string GetWmiValue(string className, bool sortInstances, params string[] propertyNames)
        {
            List<string> wantedProperties = new List<string>(propertyNames);
            ManagementClass managementClass = new ManagementClass(className);
            ManagementObjectCollection instances = managementClass.GetInstances();
            List<ManagementObject> instanceList = new List<ManagementObject>();
            foreach (ManagementObject managementObject in instances)
            {
                instanceList.Add(managementObject);
            }
            // Sorting by each instance's ToString text makes the choice of first instance
            // independent of the order in which WMI enumerates instances.
            if (sortInstances)
            {
                instanceList = instanceList.OrderBy(item => item.ToString()).ToList();
            }
            ManagementObject first = instanceList.FirstOrDefault<ManagementObject>();
            if (first != null)
            {
                // Properties are walked in the class's own enumeration order, not in the order of
                // propertyNames, so the first wanted property met with a non-null value wins. For
                // example, if UniqueId is null and ProcessorId is set, ProcessorId is returned.
                PropertyDataCollection.PropertyDataEnumerator enumerator = first.Properties.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (wantedProperties.Contains(enumerator.Current.Name) && enumerator.Current.Value != null)
                    {
                        return first[enumerator.Current.Name].ToString();
                    }
                }
            }
            // No instances, or no wanted property with a value, gives an empty string.
            return string.Empty;
        }
        /// <summary>
        /// Joins one identifying CPU property and MaxClockSpeed with no separator, using two
        /// separate WMI queries.
        /// </summary>
        private static string GetCpuId()
        {
            return (GetWmiValue("Win32_Processor", false, new string[]
            {
                "UniqueId",
                "ProcessorId",
                "Name",
                "Manufacturer"
            }) +
                    GetWmiValue(
                        "Win32_Processor", false, new string[]
                        {
                            "MaxClockSpeed"
                        }));
        }

        /// <summary>
        /// Same as GetCpuId, except the instances are sorted before the first one is picked.
        /// </summary>
        private static string GetSortedCpuId()
        {
            return (GetWmiValue(
                        "Win32_Processor", true, new string[]
                        {
                            "UniqueId",
                            "ProcessorId",
                            "Name",
                            "Manufacturer"
                        }) +
                    GetWmiValue(
                        "Win32_Processor", true, new string[]
                        {
                            "MaxClockSpeed"
                        }));
        }

        /// <summary>
        /// On systems whose manufacturer contains Microsoft, a fixed marker replaces all BIOS data.
        /// Otherwise six Win32_BIOS properties are joined without separators, one WMI query each,
        /// in manufacturer, SMBIOS version, identification code, serial, release date and version
        /// order.
        /// </summary>
        private static string GetBiosId()
        {
            if (GetWmiValue(
                    "Win32_ComputerSystem", false, new string[]
                    {
                        "Manufacturer"
                    }).Contains("Microsoft"))
            {
                return "UnsupportedOnPlatform";
            }
            return GetWmiValue(
                    "Win32_BIOS", false, new string[]
                    {
                        "Manufacturer"
                    }) +
                   GetWmiValue(
                       "Win32_BIOS", false, new string[]
                       {
                           "SMBIOSBIOSVersion"
                       }) +
                   GetWmiValue(
                       "Win32_BIOS", false, new string[]
                       {
                           "IdentificationCode"
                       }) +
                   GetWmiValue(
                       "Win32_BIOS", false, new string[]
                       {
                           "SerialNumber"
                       }) +
                   GetWmiValue(
                       "Win32_BIOS", false, new string[]
                       {
                           "ReleaseDate"
                       }) +
                   GetWmiValue(
                       "Win32_BIOS", false, new string[]
                       {
                           "Version"
                       });
        }

        /// <summary>
        /// Applies the same Microsoft marker rule as GetBiosId but keeps only the manufacturer,
        /// identification code and serial number.
        /// </summary>
        private static string GetShortBiosId()
        {
            if (GetWmiValue(
                    "Win32_ComputerSystem", false, new string[]
                    {
                        "Manufacturer"
                    }).Contains("Microsoft"))
            {
                return "UnsupportedOnPlatform";
            }
            return GetWmiValue(
                    "Win32_BIOS", false, new string[]
                    {
                        "Manufacturer"
                    }) +
                   GetWmiValue(
                       "Win32_BIOS", false, new string[]
                       {
                           "IdentificationCode"
                       }) +
                   GetWmiValue(
                       "Win32_BIOS", false, new string[]
                       {
                           "SerialNumber"
                       });
        }

        /// <summary>
        /// Joins the model, manufacturer, signature and head count of the first disk drive without
        /// separators.
        /// </summary>
        private static string GetDiskId()
        {
            return (GetWmiValue(
                        "Win32_DiskDrive", false, new string[]
                        {
                            "Model"
                        }) +
                    GetWmiValue(
                        "Win32_DiskDrive", false, new string[]
                        {
                            "Manufacturer"
                        }) +
                    GetWmiValue(
                        "Win32_DiskDrive", false, new string[]
                        {
                            "Signature"
                        }) +
                    GetWmiValue(
                        "Win32_DiskDrive", false, new string[]
                        {
                            "TotalHeads"
                        }));
        }

        /// <summary>
        /// Joins the model, manufacturer, name and serial number of the first base board without
        /// separators.
        /// </summary>
        private static string GetBaseBoardId()
        {
            return (GetWmiValue(
                        "Win32_BaseBoard", false, new string[]
                        {
                            "Model"
                        }) +
                    GetWmiValue(
                        "Win32_BaseBoard", false, new string[]
                        {
                            "Manufacturer"
                        }) +
                    GetWmiValue(
                        "Win32_BaseBoard", false, new string[]
                        {
                            "Name"
                        }) +
                    GetWmiValue(
                        "Win32_BaseBoard", false, new string[]
                        {
                            "SerialNumber"
                        }));
        }

        private static string GetVideoId()
        {
            return (GetWmiValue(
                    "Win32_VideoController", false, new string[]
                    {
                        "Name"
                    }));
        }

        /// <summary>
        /// On the first adapter configuration instance, returns whichever of MACAddress and
        /// IPEnabled the property enumeration reaches first with a non-null value.
        /// </summary>
        private static string GetMacAddress()
        {
            return GetWmiValue(
                    "Win32_NetworkAdapterConfiguration", false, new string[]
                    {
                        "MACAddress",
                        "IPEnabled"
                    });
        }

        private static string GetUuid()
        {
            return (GetWmiValue(
                    "Win32_ComputerSystemProduct", false, new string[]
                    {
                        "UUID"
                    }));
        }

        private static string GetHostName()
        {
            return (GetWmiValue(
                        "Win32_ComputerSystem", false, new string[]
                        {
                            "Name"
                        }));
        }
    }//End Class FingerPrint
}
