// Stand-in for the maker's licence registration, whose codes and check can't be had here.
// It never registers a copy: VerifyCodeInFile always leaves OkFullFunctionality false,
// so the tool runs as the evaluation version.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace EvnoMex
{
    public class Registration
    {
        public string[] FilePath; // [0] exe folder, [1] last output folder, [2] toolbox folder
        public string[] ToolName;
        public string MacAddress = "";
        public bool OkFullFunctionality { get; private set; }

        public Registration(string toolName)
        {
            ToolName = new string[] { toolName };
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                MacAddress = adapter.GetPhysicalAddress().ToString();
                if (MacAddress.Length > 0) break;
            }
        }

        // the folder "Gartenix Toolbox" in the user's documents, created when missing
        public static string GetGartenixToolboxPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Gartenix Toolbox");
            Directory.CreateDirectory(path);
            return path;
        }

        public void VerifyCodeInFile()
        {
            OkFullFunctionality = false;
        }
    }
}
