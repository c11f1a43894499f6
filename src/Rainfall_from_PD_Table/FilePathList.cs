using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvnoMex
{
    // List of the folders used, the last one first
    public class FilePathList
    {
        List<string> _paths = new List<string>();
        public int maxWidth; // pixel width of the longest folder name

        public string[] updatePathList(string path)
        {
            _paths.Remove(path);
            _paths.Insert(0, path);
            maxWidth = 0;
            foreach (string s in _paths)
                maxWidth = Math.Max(maxWidth, TextRenderer.MeasureText(s, SystemFonts.DefaultFont).Width);
            return _paths.ToArray();
        }
    }
}
