using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// The characters a story package brings for its narrative scenes (prefabs). The map reads
    /// none of them.
    /// </summary>
    public class CharacterPoolConfig : ScriptableObject
    {
        public List<GameObject> Characters;
    }
}
