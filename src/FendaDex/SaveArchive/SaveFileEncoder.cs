/*
 * Turns a SaveFile into zip bytes and back. Encode writes one zip entry for each file that has
 * content, then a JSON manifest that ties each file's path and flag to its entry name, or to no
 * entry when the file was absent. Decode reads the manifest first, rebuilds the entries in the
 * manifest's order and pulls each file's content through ReadEntry. The JSON keys are the property
 * names of Manifest and ManifestFile, so renaming one of those properties stops saves that were
 * already written from being read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Packs a save into a zip: "manifest.json" holds the header and the list of files, and each
    /// saved file's bytes are in their own entry "files/&lt;index&gt;".
    /// </summary>
    internal class SaveFileEncoder : ISaveFileEncoder
    {
        private const string MANIFEST_ENTRY = "manifest.json";
        private const string FILE_ENTRY_PREFIX = "files/";

        /// <summary>
        /// JSON shape of the manifest; its setters are public so the serializer can fill it during
        /// Decode.
        /// </summary>
        private class Manifest
        {
            public SaveFileHeader Header { get; set; }
            public List<ManifestFile> Files { get; set; }
        }

        private class ManifestFile
        {
            public string Path { get; set; }
            public bool RelativeToDataPath { get; set; }
            /// <summary>
            /// Name of the zip entry that holds the bytes, or null when the file did not exist at
            /// save time.
            /// </summary>
            public string Entry { get; set; }
        }

        public byte[] Encode(SaveFile saveFile)
        {
            saveFile.ThrowIfNull("saveFile");

            var manifest = new Manifest { Header = saveFile.Header, Files = new List<ManifestFile>() };

            using (var stream = new MemoryStream())
            {
                // leaveOpen is true so the memory stream outlives the zip; the zip must be
                // disposed before ToArray, because the archive's central directory is only written
                // at disposal.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    for (int i = 0; i < saveFile.Files.Count; i++)
                    {
                        SaveFile.Entry file = saveFile.Files[i];
                        string entryName = null;

                        if (file.Content != null)
                        {
                            // Named by the file's index in the save, so absent files leave gaps:
                            // with three files where the second is missing, the entries are
                            // files/0 and files/2.
                            entryName = FILE_ENTRY_PREFIX + i;
                            using (Stream entryStream = zip.CreateEntry(entryName).Open())
                            {
                                entryStream.Write(file.Content, 0, file.Content.Length);
                            }
                        }

                        manifest.Files.Add(new ManifestFile
                        {
                            Path = file.Path,
                            RelativeToDataPath = file.RelativeToDataPath,
                            Entry = entryName
                        });
                    }

                    // Written after the loop, since it needs every entry name chosen above.
                    using (Stream manifestStream = zip.CreateEntry(MANIFEST_ENTRY).Open())
                    {
                        JsonSerializer.Serialize(manifestStream, manifest);
                    }
                }

                return stream.ToArray();
            }
        }

        public SaveFile Decode(byte[] saveFileContents)
        {
            saveFileContents.ThrowIfNull("saveFileContents");

            using (var zip = new ZipArchive(new MemoryStream(saveFileContents), ZipArchiveMode.Read))
            {
                ZipArchiveEntry manifestEntry = zip.GetEntry(MANIFEST_ENTRY);
                if (manifestEntry == null)
                {
                    throw new InvalidDataException("Not a save file: no " + MANIFEST_ENTRY);
                }

                Manifest manifest;
                using (Stream manifestStream = manifestEntry.Open())
                {
                    manifest = JsonSerializer.Deserialize<Manifest>(manifestStream);
                }

                // A manifest without header or file list cannot be mapped back; the null check on
                // the manifest itself also covers a JSON document that is just null.
                if (manifest == null || manifest.Header == null || manifest.Files == null)
                {
                    throw new InvalidDataException("Not a save file: incomplete manifest");
                }

                var files = new List<SaveFile.Entry>();
                foreach (ManifestFile file in manifest.Files)
                {
                    files.Add(new SaveFile.Entry(file.Path, file.RelativeToDataPath, ReadEntry(zip, file.Entry)));
                }

                return new SaveFile(manifest.Header, files);
            }
        }

        private static byte[] ReadEntry(ZipArchive zip, string entryName)
        {
            // A null name means the file was recorded as absent, and the null content it gives
            // makes a restore delete that file.
            if (entryName == null)
            {
                return null;
            }

            ZipArchiveEntry entry = zip.GetEntry(entryName);
            if (entry == null)
            {
                // An entry named in the manifest but missing from the zip means a damaged archive;
                // throwing here keeps the save from coming back with a file quietly left out.
                throw new InvalidDataException("Save file entry missing: " + entryName);
            }

            using (Stream entryStream = entry.Open())
            using (var content = new MemoryStream())
            {
                entryStream.CopyTo(content);
                return content.ToArray();
            }
        }
    }
}
