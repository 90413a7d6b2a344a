/*
 * Defines a Unity asset, made from the Create menu, that lists prefabs with integer max and init
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Without this attribute Unity would not save the entries in the asset's list.
/// </summary>
[Serializable]
public class TPInstanceManagerConfigEntry
{
    public GameObject prefab;
    public int max;
    public int init;
}

[CreateAssetMenu(fileName = "InstanceManagerConfig", menuName = "TPConfigs/TPInstanceManagerConfig")]
public class TPInstanceManagerConfig: ScriptableObject
{
    public List<TPInstanceManagerConfigEntry> entries;
}
