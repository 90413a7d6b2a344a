// Stand-in for I2 Localization (I2.Loc): LocalizedString (a term that reads as its translation), the TermsPopup
// attribute, and the bundle hooks of the resource manager.
using System;
using System.Collections.Generic;

namespace I2.Loc
{
    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s)
        {
            return s.ToString();
        }

        public static implicit operator LocalizedString(string term)
        {
            return new LocalizedString { mTerm = term };
        }

        public override string ToString()
        {
            return LocalizationManager.GetTermTranslation(mTerm);
        }
    }

    /// <summary>Marks a string field as a term (an editor drop-down in Unity).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TermsPopupAttribute : Attribute
    {
    }

    public interface IResourceManager_Bundles
    {
        T LoadFromBundle<T>(string path) where T : UnityEngine.Object;
    }

    public class ResourceManager
    {
        static ResourceManager instance;

        public static ResourceManager pInstance => instance ?? (instance = new ResourceManager());

        public List<IResourceManager_Bundles> mBundleManagers = new List<IResourceManager_Bundles>();
    }
}
