/*
 * Create-menu asset that stores fonts, a selected language and atlas language names.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu()]
public class FontsConfig : ScriptableObject {

   public List<Font> fonts;
   public string selectedLanguage;
   public List<string> atlasLanguages;

}
