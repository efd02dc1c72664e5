// Stand-in for File Browser (Crosstales.FB): the native open-file/open-folder dialog. The dialog is a host UI, so the
// "user's choice" comes from FileBrowser.NextSelection, a queue the Player or a test fills with the paths to pick (one
// entry per dialog; an empty queue or an empty entry is a cancel). The answer arrives on the main thread, on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Crosstales.FB
{
    public delegate void OpenFilesComplete(bool selected, string singleFile, string[] files);

    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public class FileBrowser : Common.Util.Singleton<FileBrowser>
    {
        public static readonly Queue<string[]> NextSelection = new Queue<string[]>();

        public event OpenFilesComplete OnOpenFilesComplete;

        public string CurrentOpenSingleFile { get; private set; }
        public byte[] CurrentOpenSingleFileData { get; private set; }

        public void OpenFilesAsync(bool multiselect = true, params string[] extensions)
        {
            Answer(multiselect, null);
        }

        public void OpenFilesAsync(Action<string[]> cb, string title, string directory, string defaultName, bool multiselect, params ExtensionFilter[] extensions)
        {
            Answer(multiselect, cb);
        }

        public void OpenFoldersAsync(Action<string[]> cb, string title, string directory, bool multiselect)
        {
            Host.Context.Post(_ => cb(Take(multiselect)), null);
        }

        void Answer(bool multiselect, Action<string[]> cb)
        {
            Host.Context.Post(_ =>
            {
                var files = Take(multiselect);
                CurrentOpenSingleFile = files.FirstOrDefault() ?? "";
                CurrentOpenSingleFileData = File.Exists(CurrentOpenSingleFile) ? File.ReadAllBytes(CurrentOpenSingleFile) : null;
                OnOpenFilesComplete?.Invoke(files.Length > 0, CurrentOpenSingleFile, files);
                cb?.Invoke(files);
            }, null);
        }

        static string[] Take(bool multiselect)
        {
            var picked = NextSelection.Count > 0 ? NextSelection.Dequeue() ?? new string[0] : new string[0];
            return multiselect ? picked : picked.Take(1).ToArray();
        }
    }
}
