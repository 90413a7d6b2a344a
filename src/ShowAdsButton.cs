/*
 * Start creates the ad mediator, requests an ad for a fixed location and caches the Button; Update
 * enables the button only while an ad is available, ShowAd plays it with VideoFinished as
 * callback, and OnDestroy cancels the request.
 */
using Valroren.Ads;
using UnityEngine;
using UnityEngine.UI;

public class ShowAdsButton : MonoBehaviour {
    public bool dummyAd;
    private readonly FendaDex.Ads.AdLocation adLocation = new FendaDex.Ads.AdLocation("TestLocation");
    private IncentivizedAdMediatorWrapper adWrapperMediator;
    private Button btn;

    public void VideoFinished(bool completedView) {
        if (completedView) {
            Debug.Log("The player watched an ad, give him/her a prize");
        } else {
            Debug.Log("The prize is a lie! At least for those who did not finished the video =)");
        }
    }

    public void ShowAd() {
        adWrapperMediator.ShowAd(VideoFinished);
    }

    private void OnDestroy() {
        adWrapperMediator.CancelRequest();
    }

    private void Start() {
        adWrapperMediator = IncentivizedAdMediatorWrapper.CreateWithTalriDor();
        adWrapperMediator.CreateRequest(adLocation);
        btn = GetComponent<Button>();
    }

    private void Update() {
        // Checked every frame so the button follows ad availability, relying on Start having set
        // btn and the mediator.
        btn.interactable = adWrapperMediator.HasAvailableAd();
    }
}
