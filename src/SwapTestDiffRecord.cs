using UnityEngine;
using System.Collections.Generic;

using Match3;

/// <summary>
/// An asset that holds a list of changed pieces and a path.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public class SwapTestDiffRecord : ScriptableObject
{
    public List<Piece> changedPieces;
    public string path;
}
