using System;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// One local save slot: the file that holds it and what its header says.
    /// </summary>
    public class SaveFileInfo
    {
        public string FilePath { get; private set; }

        public string SaveId { get; private set; }

        public DateTime UtcTimestamp { get; private set; }

        public SaveFileInfo(string filePath, SaveFileHeader header)
        {
            FilePath = filePath;
            SaveId = header.SaveId;
            UtcTimestamp = header.UtcTimestamp;
        }

        public override string ToString()
        {
            return string.Format("[SaveFileInfo: FilePath={0}, SaveId={1}, UtcTimestamp={2:o}]", FilePath, SaveId, UtcTimestamp);
        }
    }
}
