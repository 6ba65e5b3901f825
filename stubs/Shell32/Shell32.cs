// Stand-in for the Windows shell's COM interop (Shell32), with only the members PinToTaskbar
// calls. A file counts as pinned while a .lnk named after it stands in the taskbar's pinned folder.
using System;
using System.IO;

namespace Shell32
{
    public class Shell
    {
        public Folder NameSpace(object folder)
        {
            string path = Convert.ToString(folder);
            return Directory.Exists(path) ? new Folder(path) : null;
        }
    }

    public class Folder
    {
        private readonly string path;

        internal Folder(string path)
        {
            this.path = path;
        }

        public FolderItem ParseName(string name)
        {
            string file = Path.Combine(path, name);
            return File.Exists(file) ? new FolderItem(file) : null;
        }
    }

    public class FolderItem
    {
        private static readonly string TaskbarFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Microsoft/Internet Explorer/Quick Launch/User Pinned/TaskBar");

        private readonly string path;

        internal FolderItem(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Returns a single verb, and pinning writes the target's full path into a plain-text .lnk
        /// file, whereas the real shell returns all the item's verbs as a collection and creates a
        /// real shortcut.
        /// </summary>
        public FolderItemVerb[] Verbs()
        {
            string link = Path.Combine(TaskbarFolder, Path.GetFileNameWithoutExtension(path) + ".lnk");
            if (File.Exists(link))
            {
                return new[] { new FolderItemVerb("Unpin from Tas&kbar", () => File.Delete(link)) };
            }
            return new[] { new FolderItemVerb("Pin to Tas&kbar", () =>
            {
                Directory.CreateDirectory(TaskbarFolder);
                File.WriteAllText(link, Path.GetFullPath(path));
            }) };
        }
    }

    public class FolderItemVerb
    {
        private readonly Action action;

        internal FolderItemVerb(string name, Action action)
        {
            Name = name;
            this.action = action;
        }

        public string Name { get; private set; }

        public void DoIt()
        {
            action();
        }
    }
}
