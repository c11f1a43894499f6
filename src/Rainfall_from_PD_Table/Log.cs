using System;
using System.IO;

namespace EvnoMex
{
    // Log file written beside the output file, with the same name and the extension .log
    public class Log
    {
        StreamWriter _file;
        string _filePath;

        public void Open(string path, string fileName, string header)
        {
            _filePath = Path.Combine(path, Path.ChangeExtension(fileName, ".log"));
            _file = new StreamWriter(_filePath, false);
            _file.WriteLine(header);
        }

        public void Write(string s)
        {
            _file.Write(s);
        }

        public void WriteLine(string s)
        {
            _file.WriteLine(s);
        }

        //closes the file and, if show, opens it in Notepad
        public void Close(bool show)
        {
            _file.Close();
            string DQ = '"'.ToString();
            if (show) System.Diagnostics.Process.Start("notepad", DQ + _filePath + DQ);
        }
    }
}
