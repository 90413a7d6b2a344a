/*
 * Checks that the Match3 board lays out its pieces where expected. It loads the Match3 scene
 * additively for a fixed stage and waits one second. It then compares every layer-1 visual piece's
 * transform with the position the board computes for that cell. It reports pass or fail and
 * finally unloads the scene.
 */
using System.Collections;
using Match3;
using Valroren;
using Valroren.ScreenFlow;
using UnityEngine;
using UnityEngine.SceneManagement;

[IntegrationTest.DynamicTest("BoardLoadedIntegrationTest")]
[IntegrationTest.Timeout(1.1f)]
public class BoardLoadedIntegrationTest : MonoBehaviour
{
    const string MATCH3_SCENE_NAME = "Match3";
    const string TEST_STAGE = "dummyStage";

    protected void DebugLog(string txt)
    {
        var msgTxt = "[{0}]: {1}";
        Debug.Log(string.Format(msgTxt, GetType(), txt));
    }

    void Start()
    {
        StartCoroutine(RunTest());
    }

    IEnumerator RunTest()
    {

        // This is written before the scene load, so the value is already set when the Match3 scene
        // starts.
        PlayerPrefs.SetString("currentStage", TEST_STAGE);

       
        SceneManager.LoadScene(MATCH3_SCENE_NAME, LoadSceneMode.Additive);

        // Of the 1.1 second timeout, this wait uses 1 second, which leaves about 0.1 seconds for
        // the check and the result.
        yield return new WaitForSeconds(1f);

        if (BoardLoaded())
        {
            IntegrationTest.Pass(gameObject);
        }
        else
        {
            var msgTxt = "[{0}]: {1}";
            IntegrationTest.Fail(gameObject, string.Format(msgTxt, GetType(), "Wrong position"));

        }


        SceneManager.UnloadScene(MATCH3_SCENE_NAME);


    }

    /// <summary>
    /// Walks rows, then columns, and returns false at the first cell whose piece is off its
    /// computed position, logging that cell's x, y and offset. Unity's Vector3 inequality uses a
    /// small tolerance, so tiny float drift still counts as in place.
    /// </summary>
    bool BoardLoaded()
    {
        var nullPosition = Vector3.zero;

        var go = VisualBoard.Instance.GetVisualPiece(0, 0, 1).gameObject;

        var goPos = go.transform.position;

        for (int y = 0; y < VisualBoard.ROWS; y++)
        {
            for (int x = 0; x < VisualBoard.COLUMNS; x++)
            {
                go = VisualBoard.Instance.GetVisualPiece(x, y, 1).gameObject;
                goPos = go.transform.position;
                var position = VisualBoard.Instance.GetPiecePosition(x, y, 1);
                if ((goPos - position) != nullPosition )
                {
                    string message = "{0} {1}";
                    Debug.Log(string.Format(message,x,y));
                    Debug.Log(goPos - position);
                    return false;
                }
            }
        }

        return true;

    }

    
}
