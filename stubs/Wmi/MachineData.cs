// Part of the WMI stand-in: answers the Win32_* classes the CALDEMEX fingerprint reads from this
// machine's DMI data (/sys/class/dmi/id), /proc/cpuinfo, /sys/block and /etc/machine-id, on x86
// and Arm alike. A file that is missing, unreadable (DMI serials are root-only) or empty is no
// source, and its property is left out; other classes have no instances.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Management
{
    internal static class MachineData
    {
        private const string Dmi = "/sys/class/dmi/id/";

        internal static List<ManagementObject> Instances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_computersystem":
                    return One("Win32_ComputerSystem", "Manufacturer", Read(Dmi + "sys_vendor"), "Model", Read(Dmi + "product_name"), "Name", Environment.MachineName);
                case "win32_bios":
                    // Version and SMBIOSBIOSVersion get the same DMI string here, and ReleaseDate
                    // gets the raw DMI date, whereas WMI gives a distinct Version and a CIM
                    // datetime.
                    string version = Read(Dmi + "bios_version");
                    return One("Win32_BIOS", "Manufacturer", Read(Dmi + "bios_vendor"), "ReleaseDate", Read(Dmi + "bios_date"), "SerialNumber", Read(Dmi + "product_serial"), "SMBIOSBIOSVersion", version, "Version", version);
                case "win32_baseboard":
                    return One("Win32_BaseBoard", "Manufacturer", Read(Dmi + "board_vendor"), "Name", Read(Dmi + "board_name"), "SerialNumber", Read(Dmi + "board_serial"));
                case "win32_computersystemproduct":
                    // Without a readable product_uuid, the UUID comes from /etc/machine-id, which
                    // is not the SMBIOS UUID that WMI reports.
                    return One("Win32_ComputerSystemProduct", "UUID", Read(Dmi + "product_uuid") ?? Read("/etc/machine-id"));
                case "win32_processor":
                    return Processors();
                case "win32_diskdrive":
                    return Disks();
                // Any other class gives no instances in this stub, whereas WMI enumerates the
                // instances it holds for that class.
                default:
                    return new List<ManagementObject>();
            }
        }

        private static List<ManagementObject> One(string className, params object[] namesAndValues)
        {
            return new List<ManagementObject> { new ManagementObject(className + "=@", namesAndValues) };
        }

        /// <summary>
        /// One instance per processor block of /proc/cpuinfo. Arm's blocks have no vendor_id and
        /// often no model name: those properties are then left out.
        /// </summary>
        private static List<ManagementObject> Processors()
        {
            List<ManagementObject> processors = new List<ManagementObject>();
            string cpuinfo = Read("/proc/cpuinfo");
            if (cpuinfo == null)
                return processors;

            foreach (string block in cpuinfo.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();
                foreach (string line in block.Split('\n'))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                        fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }

                string number;
                if (!fields.TryGetValue("processor", out number))
                    continue;

                string maxKHz = Read("/sys/devices/system/cpu/cpu" + number + "/cpufreq/cpuinfo_max_freq");
                object maxClockSpeed = null;
                if (maxKHz != null)
                    maxClockSpeed = uint.Parse(maxKHz, CultureInfo.InvariantCulture) / 1000;
                else if (fields.ContainsKey("cpu MHz"))
                    maxClockSpeed = uint.Parse(fields["cpu MHz"].Split('.')[0], CultureInfo.InvariantCulture);

                processors.Add(new ManagementObject("Win32_Processor.DeviceID=\"CPU" + number + "\"",
                    "Manufacturer", Field(fields, "vendor_id"), "MaxClockSpeed", maxClockSpeed, "Name", Field(fields, "model name")));
            }
            return processors;
        }

        private static List<ManagementObject> Disks()
        {
            List<ManagementObject> disks = new List<ManagementObject>();
            if (!Directory.Exists("/sys/block"))
                return disks;

            foreach (string device in Directory.GetDirectories("/sys/block").Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal))
            {
                string folder = "/sys/block/" + device + "/device/";
                if (Directory.Exists(folder))
                    disks.Add(new ManagementObject("Win32_DiskDrive.DeviceID=\"" + device + "\"", "Manufacturer", Read(folder + "vendor"), "Model", Read(folder + "model")));
            }
            return disks;
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) && value.Length > 0 ? value : null;
        }

        private static string Read(string path)
        {
            try
            {
                string text = File.ReadAllText(path).Trim();
                return text.Length > 0 ? text : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
