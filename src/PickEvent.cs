using UnityEngine;

/// <summary>
/// Turns a face-down card in the random-box spread into a revealed card when it is tapped. Update
/// watches for a single finger lifting. If the tap is off the UI and the hero turn check passes, it
/// raycasts through the StickerEffect camera. When the hit is this card, SetCard spawns the face-up
/// card, fills it from mob data, opens the info panel and destroys the face-down card. The spawner
/// sets ItemIndex, Num and Is4Rating before any tap.
/// </summary>
public class PickEvent : MonoBehaviour
{
    private Vector3 _touchPosition = Vector3.zero;
    private int _touchFingerId = -1;
    public bool Is4Rating = false;

    public int ItemIndex = -1;
    public int Num = -1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        UpdateControl(Time.deltaTime);
    }

    void UpdateControl(float deltaTime)
    {
        int fingerCount = Input.touchCount;

        // Only one-finger input is handled; two or more touches do nothing.
        if (fingerCount == 1)
        {
            for (int i = 0; i < fingerCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        break;
                    case TouchPhase.Moved:
                        break;
                    case TouchPhase.Stationary:
                        break;
                    case TouchPhase.Ended:
                        // Only the Ended phase acts, so a tap fires on release.
                        _touchPosition.Set(touch.position.x, touch.position.y, 0);
                        if (!CFunc.IsUITouch(_touchPosition) && SingletonMono<Managers>.I.Battle.IsHeroTurnCheck)
                        {
                            RaycastHit rayHit;
                            
                            // The camera is looked up on every tap through the
                            // StickerEffect/GameObject/Main Camera path, so that hierarchy must
                            // exist while cards are shown.
                            var g = GameObject.Find("StickerEffect").transform.FindChild("GameObject");
                            var c = g.FindChild("Main Camera").gameObject.GetComponent<Camera>();

                            if (CFunc.GetPickEventObject(c, touch.position, out rayHit))
                            {
                                // Every card receives the same tap, so each card compares the hit
                                // object with itself and only the hit card flips.
                                if (this.gameObject == rayHit.transform.gameObject)
                                {
                                    SetCard();
                                }
                            }
                        }
                        break;
                    case TouchPhase.Canceled:
                        if (touch.fingerId == _touchFingerId)
                        {
                        }
                        break;
                }
            }
        }
        else if (fingerCount == 2)
        {
        }
    }
    public void SetCard()
    {
        GameObject g = Resources.Load("Effect/scap_op") as GameObject;
        if (g == null)
        {
            return;
        }
        GameObject pc = GameObject.Instantiate(g) as GameObject;

        pc.transform.localPosition = Vector3.zero;
        pc.transform.position = this.transform.position;
        // An index of -1 means no item: the face-up card is still spawned, but blank, and the
        // face-down card is destroyed.
        if (ItemIndex > -1)
        {
            var itemIndex = MobData.I.GetMobInfo(ItemIndex);
            if (itemIndex.HasValue)
            {
                Transform t = pc.transform.FindChild("1").FindChild("2");

                string path1 = "Mon" + itemIndex.Value.Icon;
                Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.Mon, path1);
                // Num selects Material/scap_crt1 to scap_crt5, so each of the five cards puts its
                // mob icon texture on its own material.
                Material m = Resources.Load(CFunc.SetString("Material/scap_crt" + Num) , typeof(Material)) as Material;                
                m.mainTexture = texture;
                t.FindChild("crt").GetComponent<MeshRenderer>().material = m;

                string iconName = CFunc.GetEffectMobPropertyTexture(itemIndex.Value.eProperty);
                Material m1 = Resources.Load(CFunc.SetString("Material/" + iconName), typeof(Material)) as Material;
                t.FindChild("side").GetComponent<MeshRenderer>().material = m1;
                // The card has six star objects, and the first Rating of them are shown; for
                // example, rating 4 shows star1 to star4 and hides star5 and star6.
                for (int i = 1; i <= 6; i++)
                {
                    if (i <= itemIndex.Value.Rating)
                    {
                        t.FindChild("star" + i.ToString()).gameObject.SetActive(true);
                    }
                    else
                    {
                        t.FindChild("star" + i.ToString()).gameObject.SetActive(false);
                    }
                }
                var objInfoUI = Instantiate(Resources.Load("UI/UIRandomInfo", typeof(GameObject)),
            Vector3.zero, Quaternion.identity) as GameObject;
                objInfoUI.transform.parent = UIItemEffect.GetInst().transform;
                objInfoUI.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                objInfoUI.gameObject.transform.localScale = Vector3.one;
                // Ratings of 4 and above add the fire effect under the card and play the better
                // sound.
                if (itemIndex.Value.Rating >= 4)
                {
                    GameObject go = Resources.Load("Effect/scap_op_fire") as GameObject;
                    if (go == null)
                    {
                        return;
                    }
					GameObject pcFire = GameObject.Instantiate(go) as GameObject;
                    pcFire.name = "scap_op_fire";
                    pcFire.transform.parent = pc.transform;
                    pcFire.transform.localPosition = Vector3.zero;

                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Gachya_Good);
                }
                else
                {
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Gachya_Card);
                }


                // The last argument is true only for the fifth card of a 4-rating draw that is
                // rated 4 or more, once the play count has reached the max count.
                if (Is4Rating && SingletonMono<Managers>.I.EffectMgr.RandomBoxPlayCount >= SingletonMono<Managers>.I.EffectMgr.RandomBoxMaxCount &&
                    Num == 5 && itemIndex.Value.Rating >= 4)
                {
                    objInfoUI.GetComponent<UIRandomInfo>().Init(pc, LangData.Get(itemIndex.Value.Name), 1, true);
                }
                else
                {
                    objInfoUI.GetComponent<UIRandomInfo>().Init(pc, LangData.Get(itemIndex.Value.Name), 1, false);
                }
            }
            // PlusNum returns the running count of flipped cards, which gives each spawned card a
            // distinct name.
            int flippedCount = UIItemEffect.GetInst().PlusNum(1);
            pc.name = "scap_op" + flippedCount;
        }
        // Destroying the face-down card stops it from being picked again.
        Destroy(gameObject);
    }
}
