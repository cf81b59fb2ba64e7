// Stand-in for the Windows shell's COM type library Shell32 (Shell, Folder, FolderItem,
// ShellLinkObject), which has no Linux form. It is compiled into the program in place of the COM
// interop assembly and only resolves shortcuts: a shortcut file (.lnk, Shell Link binary format)
// is read for the local path it points at; a symbolic link is followed as the file system does.
namespace Shell32
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>The shell's automation object.</summary>
    public class Shell
    {
        /// <summary>The folder at the given path, or null when there is no such folder.</summary>
        public Folder NameSpace(object path)
        {
            string folder = path as string;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return null;
            return new Folder(folder);
        }
    }

    /// <summary>A folder of the file system.</summary>
    public class Folder
    {
        private readonly string path;

        internal Folder(string path)
        {
            this.path = path;
        }

        /// <summary>The item of that name in this folder, or null when it does not exist.</summary>
        public FolderItem ParseName(string name)
        {
            string file = Path.Combine(path, name);
            if (!File.Exists(file) && !Directory.Exists(file)) return null;
            return new FolderItem(file);
        }
    }

    /// <summary>A file or folder.</summary>
    public class FolderItem
    {
        private readonly string path;

        internal FolderItem(string path)
        {
            this.path = path;
        }

        public string Path
        {
            get { return path; }
        }

        /// <summary>The shortcut this item is; throws when the item is no shortcut.</summary>
        public object GetLink
        {
            get { return new ShellLinkObject(ShellLinkObject.ReadTarget(path)); }
        }
    }

    /// <summary>A shortcut and the path it points at.</summary>
    public class ShellLinkObject
    {
        private readonly string target;

        internal ShellLinkObject(string target)
        {
            this.target = target;
        }

        public string Path
        {
            get { return target; }
        }

        /// <summary>
        /// Reads the target of a .lnk file: its LinkInfo's local base path (and common path
        /// suffix), else the relative path string resolved against the shortcut's folder.
        /// </summary>
        internal static string ReadTarget(string file)
        {
            FileInfo info = new FileInfo(file);
            // A symbolic link: the file system resolves it.
            if ((info.Attributes & FileAttributes.ReparsePoint) != 0 && info.Exists)
            {
                return System.IO.Path.GetFullPath(file);
            }

            byte[] data = File.ReadAllBytes(file);
            if (data.Length < 0x4C || BitConverter.ToInt32(data, 0) != 0x4C)
                throw new InvalidOperationException("Not a shortcut: " + file);

            int flags = BitConverter.ToInt32(data, 0x14);
            bool unicode = (flags & 0x80) != 0;
            int pos = 0x4C;
            if ((flags & 0x01) != 0) // HasLinkTargetIDList
            {
                pos += 2 + BitConverter.ToUInt16(data, pos);
            }
            if ((flags & 0x02) != 0) // HasLinkInfo
            {
                int linkInfoSize = BitConverter.ToInt32(data, pos);
                int linkInfoFlags = BitConverter.ToInt32(data, pos + 8);
                int localBasePathOffset = BitConverter.ToInt32(data, pos + 16);
                int commonSuffixOffset = BitConverter.ToInt32(data, pos + 24);
                if ((linkInfoFlags & 0x01) != 0) // VolumeIDAndLocalBasePath
                {
                    string basePath = ReadAnsi(data, pos + localBasePathOffset);
                    string suffix = ReadAnsi(data, pos + commonSuffixOffset);
                    return basePath + suffix;
                }
                pos += linkInfoSize;
            }
            if ((flags & 0x04) != 0) // HasName
            {
                pos = SkipString(data, pos, unicode);
            }
            if ((flags & 0x08) != 0) // HasRelativePath
            {
                int count = BitConverter.ToUInt16(data, pos);
                string relative = unicode ? Encoding.Unicode.GetString(data, pos + 2, count * 2)
                                          : Encoding.Default.GetString(data, pos + 2, count);
                return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), relative));
            }
            return "";
        }

        private static string ReadAnsi(byte[] data, int start)
        {
            int end = start;
            while (end < data.Length && data[end] != 0) end++;
            return Encoding.Default.GetString(data, start, end - start);
        }

        private static int SkipString(byte[] data, int pos, bool unicode)
        {
            int count = BitConverter.ToUInt16(data, pos);
            return pos + 2 + (unicode ? count * 2 : count);
        }
    }
}
