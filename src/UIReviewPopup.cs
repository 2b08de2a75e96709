/*
 * Shows a one-off review prompt from a prefab and closes it by button name: yes and never both
 * save the review flag through DontOpenAgain, only yes also opens the store link, and all three
 * buttons destroy the popup through SetActive(false).
 */
using UnityEngine;

/// <summary>
/// Asks for a store review after a level-up (StageManager / UIQuestResult open it once).
/// yes opens the store page and never asks again, never only stops asking, no asks again later.
/// </summary>
public class UIReviewPopup : MonoBehaviour
{
    static UIReviewPopup s_inst;

    static UIReviewPopup Inst
    {
        get
        {
            if (s_inst == null)
            {
                // The getter never assigns s_inst itself; it relies on the new prefab's OnEnable
                // setting it while Instantiate runs.
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIReviewPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIReviewPopup";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = new Vector3(0, 0, -10);
                go.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    void OnEnable()
    {
        s_inst = this;
    }

    void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("yes"))
        {
            DontOpenAgain();
            PlatformUtil.OpenPlayStore(NetUtil.s_reviewurl);
            SetActive(false);
        }
        else if (UIButton.current.name.Equals("never"))
        {
            DontOpenAgain();
            SetActive(false);
        }
        else if (UIButton.current.name.Equals("no"))
        {
            SetActive(false);
        }
    }

    void DontOpenAgain()
    {
        // The flag is set to 1 and the etc options are saved immediately.
        CFunc.GetOption().etcData.DontOpenReview = 1;
        CFunc.GetOption().SaveEtc();
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UIReviewPopup GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive)
    {
        UIReviewPopup pInst = null;
        if (bActive)
        {
            pInst = Inst;
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                // Deactivating first runs OnDisable now, which clears s_inst and unloads assets,
                // so GetActive returns false at once even though Destroy only removes the object
                // at the end of the frame.
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);

                Destroy(pInst.gameObject);
            }
        }
    }
}
