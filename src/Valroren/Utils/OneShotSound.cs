/*
 * Plays the AudioKey sound once at Start, and stops it on destroy if it is still playing.
 */
using FendaDex;
using UnityEngine;

namespace Valroren.Utils {

   public class OneShotSound : MonoBehaviour
   {
   public string AudioKey;

   TPAudioHandle handle;
   // Use this for initialization
   void Start () {
      handle = TalriDor.Audio.PlaySound(AudioKey, true);
   }

   void OnDestroy()
   {
      if (handle.IsPlaying())
      {
         handle.Stop();
      }
   }
}
}
