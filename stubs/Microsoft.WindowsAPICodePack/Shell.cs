// Stand-in for Microsoft.WindowsAPICodePack.Shell (Windows shell property system), which can't be had
// under Mono. Only the members the program calls: a shell object read from a path carries no shell
// properties, as a file without shell metadata does, so every property reads as unset (null).
using System;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

    public class ShellObject
    {
        private readonly ShellProperties properties = new ShellProperties();

        public string ParsingName { get; private set; }

        public ShellProperties Properties
        {
            get { return properties; }
        }

        public static ShellObject FromParsingName(string parsingName)
        {
            // This stub accepts any name and parses nothing. The Code Pack throws when the shell
            // cannot create an item from the name.
            return new ShellObject { ParsingName = parsingName };
        }
    }

    public class ShellFile : ShellObject
    {
        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found.", path);
            }
            // This stub leaves ParsingName null on the file, unlike the Code Pack, where it reads
            // back the file's absolute path.
            return new ShellFile();
        }
    }

    public class ShellProperties
    {
        private readonly PropertySystemSystem system = new PropertySystemSystem();

        public PropertySystemSystem System
        {
            get { return system; }
        }

        /// <summary>
        /// No shell property store here: every key is unset.
        /// </summary>
        public IShellProperty GetProperty(PropertyKey key)
        {
            return null;
        }
    }

    public class PropertySystemSystem
    {
        private readonly ShellProperty<string[]> keywords = new ShellProperty<string[]>();

        public ShellProperty<string[]> Keywords
        {
            get { return keywords; }
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public interface IShellProperty
    {
        object ValueAsObject { get; }
    }

    public class ShellProperty<T> : IShellProperty
    {
        public T Value { get; set; }

        public object ValueAsObject
        {
            get { return Value; }
        }
    }

    public struct PropertyKey
    {
        public PropertyKey(Guid formatId, int propertyId)
        {
            FormatId = formatId;
            PropertyId = propertyId;
        }

        public Guid FormatId { get; private set; }

        public int PropertyId { get; private set; }
    }

    public static class SystemProperties
    {
        public static class System
        {
            public static class Photo
            {
                public static PropertyKey CameraManufacturer
                {
                    get { return new PropertyKey(new Guid("14B81DA1-0135-4D31-96D9-6CBFC9671A99"), 271); }
                }

                public static PropertyKey CameraModel
                {
                    get { return new PropertyKey(new Guid("14B81DA1-0135-4D31-96D9-6CBFC9671A99"), 272); }
                }
            }
        }
    }
}
