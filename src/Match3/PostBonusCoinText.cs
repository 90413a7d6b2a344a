/*
 * Shows the match-3 controller's coin counter in a UI text.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Match3
{
	public class PostBonusCoinText : MonoBehaviour
	{
		public Text coinText;
		public void UpdateCoins()
		{
			this.coinText.text = Match3Controller.instance.CoinsCounter.ToString();
		}
		/// <summary>
		/// Adds one coin to the shared counter and then refreshes the text.
		/// </summary>
		public void AnimationUpdateCoins()
		{
			Match3Controller.instance.CoinsCounter++;
			this.UpdateCoins();
		}
		private void Start()
		{
			this.UpdateCoins();
		}
	}
}
