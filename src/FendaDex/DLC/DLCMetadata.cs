using System.IO;
using FendaDex.Persistence;
using UnityEngine;

namespace FendaDex.DLC
{
    /// <summary>
    /// What the server says about a DLC: where its asset bundle is (Url) and which version it is
    /// (ContentId, a Hash128 string). A fetched copy is cached under the persistent data path at
    /// "&lt;store&gt;/&lt;Name&gt;.json", Name being the DLC name followed by its variant.
    /// </summary>
    public class DLCMetadata
    {
        public string Name { get; set; }

        public string Url { get; set; }

        public string ContentId { get; set; }

        public bool IsInvalid()
        {
            return string.IsNullOrEmpty(Url) || !Hash128.Parse(ContentId).isValid;
        }

        /// <summary>
        /// Writes this metadata where DLCManager.FetchFromCache looks for it, in the JSON of the
        /// serializer that reads it back.
        /// </summary>
        public void SaveToDataPath()
        {
            string path = GetDataPath();
            if (path == null)
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, TPObjectSerializer.Instance.SerializeToJson(this));
        }

        public void DeleteFromDataPath()
        {
            string path = GetDataPath();
            if (path != null && File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private string GetDataPath()
        {
            if (string.IsNullOrEmpty(Name))
            {
                return null;
            }

            return Utils.CombinePath(Application.persistentDataPath, TPBuildInfo.GetCurrentStore().ToString(),
                Name + DLCManager.METADATA_EXTENSION);
        }

        public override string ToString()
        {
            return string.Format("[DLCMetadata: Name={0}, Url={1}, ContentId={2}]", Name, Url, ContentId);
        }
    }
}
