/*
 * Shows a coin-toss popup, created on demand from the "UI/UITossup" Resources prefab. The player
 * picks front or back, both buttons are disabled, and the coin rotates for two seconds. When the
 * rotation finishes, a random side decides whether the hero starts the next battle round, that
 * decision is written to the battle manager, and the popup destroys itself. s_inst is set in
 * OnEnable and cleared in OnDisable, so the static accessors always track the enabled instance.
 */
using UnityEngine;

public class UITossup : MonoBehaviour {

    public enum eTossupType {
        Front = 0,
        Back = 1,
    }

    public UIButton frontButton;
    public UIButton backButton;
    public UISprite coin;

    static UITossup s_inst;
    /// <summary>
    /// Inst never assigns s_inst itself. It relies on the new prefab's OnEnable running during
    /// Instantiate and registering the instance.
    /// </summary>
    static UITossup Inst {
        get {
            if(s_inst == null) {
                GameObject prefab = Instantiate(Resources.Load("UI/UITossup", typeof(GameObject)),
                    Vector3.zero, Quaternion.identity) as GameObject;
                prefab.name = "UITossup";
                CFunc.UIChildAttach(prefab);
                prefab.gameObject.transform.localPosition = new Vector3(0,0,0);
                prefab.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    /// <summary>
    /// Hiding destroys the object instead of only deactivating it, so the next SetActive(true)
    /// builds a fresh popup.
    /// </summary>
    public static void SetActive(bool bActive) {
        UITossup inst = null;
        if(bActive) {
            inst = Inst;
        } else {
            inst = s_inst;
            if (inst) {
                if(inst.gameObject.activeSelf) {
                    inst.gameObject.SetActive(false);
                }
                Destroy(inst.gameObject);
            }
        }
    }

    public static bool GetActive() {
        if(s_inst == null) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }

	void OnEnable() {
        s_inst = this;
	}

	void OnDisable() {
        s_inst = null;
        UnityEngine.Resources.UnloadUnusedAssets();
	}

	void Start() {
        InitString();
	}

	void Update() {

	}

	void InitString() {

	}
    
    eTossupType eSelectType;
    public void OnBtnClick() {
        if (UIButton.current.gameObject.name.Equals("FrontBtn")) {
            eSelectType = eTossupType.Front;
            // Both buttons are about to be disabled, so their disabled sprites decide the look.
            // The chosen side shows frontButton's pressed sprite and the other side shows
            // frontButton's normal sprite.
            frontButton.disabledSprite = frontButton.pressedSprite;
            backButton.disabledSprite = frontButton.normalSprite;
        } else if (UIButton.current.gameObject.name.Equals("BackBtn")) {
            eSelectType = eTossupType.Back;
            frontButton.disabledSprite = frontButton.normalSprite;
            backButton.disabledSprite = frontButton.pressedSprite;
        }

        frontButton.isEnabled = false;
        backButton.isEnabled = false;
        AniStart();

    }

    public void AniStart() {
        TweenRotation tween =  TweenRotation.Begin(coin.gameObject, 2, Quaternion.Euler(Vector3.one));
        tween.from = new Vector3(0,0,0);
        tween.to = new Vector3(90,0,0);
        tween.duration = 2;
        tween.style = TweenRotation.Style.Once;
        // The tween calls AniEnd by name on this GameObject when it finishes, so renaming AniEnd
        // breaks the callback.
        tween.callWhenFinished = "AniEnd";
        tween.eventReceiver = gameObject;
    }

    public void AniEnd() {
        // Random.Range with integer arguments excludes the maximum, so this yields 0 or 1, which
        // map to Front and Back.
        eTossupType eResult = (eTossupType)UnityEngine.Random.Range(0, 2);
        Debug.Log("Tossup result = " + eResult.ToString());

        bool bHeroNextTurn;
        // The hero starts the next round only when the player's guess matches the result.
        if(eSelectType == eResult) {
            bHeroNextTurn = true;
        } else {
            bHeroNextTurn = false;
        }

        SingletonMono<Managers>.I.Battle.IsNextRoundStartHero = bHeroNextTurn;
        if(SingletonMono<Managers>.I.Mob.Rival) {
            SingletonMono<Managers>.I.Mob.Rival.SetRivalAni("Call");
        }

        // The popup closes itself, and OnDisable clears s_inst before the object is destroyed.
        SetActive(false);
    }
}
