using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// The characters a story pack's narratives use.
    /// </summary>
    [CreateAssetMenu(menuName = "Fungus/CharacterPoolConfig", fileName = "CharacterPoolConfig")]
    public class CharacterPoolConfig : ScriptableObject
    {
    }
}
