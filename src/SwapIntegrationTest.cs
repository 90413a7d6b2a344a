/*
 * Declares the settings for a swap test: the stage, the two cells to swap, the expected changed
 * pieces and comparison flags. It also holds storage for the initial and final board snapshots.
 */
using System.Collections.Generic;
using Valroren.ScreenFlow;
using UnityEngine;
using Match3;

[UnityEngine.ExecuteInEditMode]
[IntegrationTest.DynamicTest("BoardLoadedIntegrationTest")]
[IntegrationTest.Timeout(0.1f)]
public class SwapIntegrationTest : MonoBehaviour
{
    public string stageTest = "dummyStage";
    public int swapPiece1X;
    public int swapPiece1Y = 5;
    public int swapPiece2X = 1;
    public int swapPiece2Y = 5;
    public bool ignoreIds = true;
    public List<Piece> changedPieces;
    public bool ignoreListExcess;
    public bool recordDiff = false;

    Piece[,] _initialBoard;
    Piece[,] _finalBoard;
    
    private const string MATCH3_SCENE_NAME = "Match3";

}
