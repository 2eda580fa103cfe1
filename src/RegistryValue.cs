using System;
using Microsoft.Win32;

namespace CheckListeningPort
{
    /// <summary>
    /// Reads the port the print server was configured with from the default user hive.
    /// </summary>
    class RegistryValue
    {
        public static String GetUserDefinedPortNumber()
        {
            try
            {
                RegistryKey key = Registry.Users.OpenSubKey(".DEFAULT\\Software\\Quavilor\\Quavilor Flip Printing Software\\");
                // A missing key throws here and a missing value gives null; both end as an empty
                // string, so callers never get null.
                String port = key.GetValue("Port")?.ToString();
                key.Close();
                if (key != null && port != null)
                {
                    return port;
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
