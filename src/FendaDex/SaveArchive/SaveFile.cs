using System.Collections.Generic;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// A save: its header and the saved files. A file that did not exist when the save was made
    /// is kept as an entry without content, so restoring the save removes it again.
    /// </summary>
    public class SaveFile
    {
        public class Entry
        {
            /// <summary>
            /// Relative to the persistent data path (with '/' separators) when the file lies
            /// under it, so the save can be restored on another device; otherwise absolute.
            /// </summary>
            public string Path { get; private set; }

            public bool RelativeToDataPath { get; private set; }

            /// <summary>
            /// Null when the file did not exist.
            /// </summary>
            public byte[] Content { get; private set; }

            public Entry(string path, bool relativeToDataPath, byte[] content)
            {
                Path = path;
                RelativeToDataPath = relativeToDataPath;
                Content = content;
            }
        }

        public SaveFileHeader Header { get; private set; }

        public IList<Entry> Files { get; private set; }

        public SaveFile(SaveFileHeader header, IList<Entry> files)
        {
            Header = header;
            Files = files;
        }
    }
}
