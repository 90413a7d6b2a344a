/*
 * Empty class with no members, holding no state or behaviour.
 */
using JsonFx.Json;

namespace Valroren.Utils {

   public class LoadStageConfigSupport
   {
   }
}
