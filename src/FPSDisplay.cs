/*
 * Shows frame time and frames per second in a UI Text, smoothed by a running average of
 * Time.deltaTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class FPSDisplay : MonoBehaviour
{
	public Text fpsText;

	float deltaTime = 0.0f;
	float msec = 0.0f;
	float fps = 0.0f;
	string text;

	System.Text.StringBuilder sb;
	string fpsFormat;

	void Start()
	{
		fpsFormat = "{0:0.0} ms ({1:0.} fps)";
		sb = new System.Text.StringBuilder();
	}

	void Update()
	{
		// Each frame moves the average 10% of the way toward the new delta, so at a steady 0.02 s
		// it settles at 20.0 ms (50 fps).
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		msec = deltaTime * 1000.0f;
		fps = 1.0f / deltaTime;
		sb.Remove (0, sb.Length);
		sb.AppendFormat(fpsFormat, msec, fps);
		fpsText.text = sb.ToString ();
	}
}
