using UnityEngine;

public class AdsManager : MonoBehaviour
{
#if UNITY_ANDROID || UNITY_IPHONE
    private string ironsource_app_key = "YOUR_IRONSOURCE_APP_KEY";
#else
    private string ironsource_app_key = "unexpected_platform";
#endif
    public enum AdsZoneType
    {
        None = 0,
        NormalDungeon,
        PieceDungeon,
        DailyDungeon,
    }

    AdsZoneType     currentZoneType;
    int             currentDifficult;
    int             currnetPieceIndex;
#region IRON SOURCE
    public void Initialize()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;

    }

    public void InitializeIronsourceAgent()
    {
        IronSource.Agent.setUserId(Managers.I.UserInfo.AccountID.ToString());
        IronSource.Agent.init(ironsource_app_key);
        IronSource.Agent.validateIntegration();
        IronSource.Agent.setAdaptersDebug(true);    // 디버깅을 위한 코드
    }

    public void Delete()
    {

    }
    public bool IsReady(AdsZoneType type)
    {
        return IronSource.Agent.isRewardedVideoAvailable();

    }

    void RequestAd()
    {
        CFunc.Loading(true);

        IronSource.Agent.loadInterstitial();
    }

    public void ShowVideo(AdsZoneType type, int pieceDIndex=0, int difficult = 0)
    {
        currentZoneType = type;
        currnetPieceIndex = pieceDIndex;
        currentDifficult = difficult;
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            IronSource.Agent.showRewardedVideo(currentZoneType.ToString());
        }
    }
#endregion
    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }
    
#region CALLBACK
    /************* RewardedVideo AdInfo Delegates *************/
    // Indicates that the ad has been opened. You can add functionality here.
    void RewardedVideoAdOpenedEvent()
    {
    }
    // Indicates that the ad has been closed. You can add functionality here.
    void RewardedVideoAdClosedEvent()
    {
    }
    // Invoked when there is a change in the ad availability status.
    // @param - available - value will change to true when rewarded videos are available. 
    // You can then show the video by calling showRewardedVideo().
    // Value will change to false when no videos are available.
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        //Change the in-app 'Traffic Driver' state according to availability.
        bool rewardedVideoBtnState = available;
    }
    // Indicates that the video has started
    void RewardedVideoAdStartedEvent()
    {
    }
    // Indicates that the video has ended
    void RewardedVideoAdEndedEvent()
    {
    }
    // The user completed to watch the video, and should be rewarded.
    // The placement parameter will include the reward data.
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Managers.I.Web.SendShowVideoReward(currentZoneType, currnetPieceIndex, currentDifficult);
    }
    // Invoked when the rewarded video failed to show.
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        CFunc.Loading(false);
    }

    #endregion

}
