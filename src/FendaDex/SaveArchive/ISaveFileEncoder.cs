using JetBrains.Annotations;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Encoder for a safe to upload file.
    /// </summary>
    internal interface ISaveFileEncoder
    {
        /// <summary>
        /// Encodes the given save file contents into a byte array.
        /// </summary>
        /// <param name="saveFile">The <see cref="SaveFile"/>.</param>
        byte[] Encode([NotNull] SaveFile saveFile);

        /// <summary>
        /// Decodes the given byte array into a save file
        /// </summary>
        /// <param name="saveFileContents">The save file contents received.</param>
        SaveFile Decode([NotNull] byte[] saveFileContents);
    }
}
