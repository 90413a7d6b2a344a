using System.Reflection;
using JsonFx.Json;

namespace Match3
{
    /// <summary>
    /// Picks what makes a stage's minimal JSON (the source of its game level config id): the public
    /// fields the game's own types declare, under their names. Properties (such as the derived
    /// fullGridTiles) and the engine object's members (name and the like) are left out, as are members
    /// marked JsonIgnore.
    /// </summary>
    public class StageConfigJsonResolver : JsonResolverStrategy
    {
        public override bool IsIgnored(MemberInfo member)
        {
            if (!(member is FieldInfo))
            {
                return true;
            }

            if (member.DeclaringType.Assembly == typeof(UnityEngine.Object).Assembly)
            {
                return true;
            }

            return base.IsIgnored(member);
        }
    }
}
