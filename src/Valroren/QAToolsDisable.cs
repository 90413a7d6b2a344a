/*
 * Deactivates the scene object named QATools whenever DisableQATool is called.
 */
using UnityEngine;

namespace Valroren {
  public class QAToolsDisable : MonoBehaviour
  {
  		public QAToolsDisable()
  		{
  		}

  		public void DisableQATool()
  		{
  			GameObject QATools = GameObject.Find("QATools");
  			QATools.SetActive(false);
  		}
	}

}
