// Stand-in for the maker's usage tracking: it only appends one line a session
// (date and time, tool, MAC address, executions) to UsageTracking.txt in the given folder.
using System;
using System.IO;

namespace EvnoMex
{
    public class UsageTracking
    {
        public int nExecutions;
        string _macAddress;
        string _toolName;
        string _folder;

        public UsageTracking(string macAddress, string toolName, string folder)
        {
            _macAddress = macAddress;
            _toolName = toolName;
            _folder = folder;
        }

        public void Record()
        {
            File.AppendAllText(Path.Combine(_folder, "UsageTracking.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "," +
                _toolName + "," + _macAddress + "," + nExecutions.ToString() + Environment.NewLine);
        }
    }
}
