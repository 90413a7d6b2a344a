using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// 平台类型
    /// </summary>
    public enum Providers
    {
        Facebook,
        Firebase,
    }

    /// <summary>
    /// the interaction type that the receiver will use to acces the deep link ads. 
    /// </summary>
    public enum InteractionType
    {
        /// <summary>
        /// Lower case, so ToString() gives the exact text touch or click.
        /// </summary>
        touch,
        click, // depricated, for API backward compatibiliy only
    }
}
