/*
 * Plays a gacha effect sequence driven by elapsed time: a sound on Start, a second sound once
 * m_fSoundTime has passed, then, once m_fLifeTime has passed, it either shows the item effect UI
 * directly or, for a random box, spawns a five-card prefab and gives each card its item.
 * isSoundCheck and isCheck make each timed step fire once; with both times at the 0.1 default they
 * fire in the same frame. Callers set ItemIndex, ItemIndexs, isRandomBox, e and Is4Rating before
 * the first Update.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("MyEffect/EffectUIload")]
public class EffectUIload : MonoBehaviour
{
    public float m_fLifeTime = 0.1f;
    public float m_fSoundTime = 0.1f;
    protected float m_fTime_cur;
    public int ItemIndex = -1;
    public int[] ItemIndexs = new int[5];
    public bool isRandomBox = false;
    bool isCheck = false;
    bool isSoundCheck = false;
    public EUtil.RandomBoxEffectType e;
    public bool Is4Rating = false;

    // Use this for initialization
    void Start()
    {
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Gachya_Effect);
        m_fTime_cur = 0.0f;
        isCheck = false;
        isSoundCheck = false;
        // Start re-creates the array if it was nulled, so the five reads in Update stay in range.
        if (ItemIndexs == null)
        {
            ItemIndexs = new int[5];
        }
    }

    private void OnDestroy()
    {
        ItemIndexs = null;
    }

    // Update is called once per frame
    void Update()
    {
        m_fTime_cur += Time.deltaTime;

        // Random boxes play the rising gacha sound; other effects play the buff sound.
        if (m_fSoundTime <= m_fTime_cur && !isSoundCheck)
        {
            if (!isRandomBox)
            {
                SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Master_Basic_Buff);
            }
            else
            {
                SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Gachya_Effect_UP);
            }
            isSoundCheck = true;
        }

        if (m_fLifeTime <= m_fTime_cur && !isCheck)
        {
            if (!isRandomBox)
            {
                UIItemEffect.SetActive(true, false, ItemIndex, e);
            }
            else
            {
                GameObject g = Resources.Load("Effect/scap_st5") as GameObject;
                if (g == null)
                {
                    // A missing prefab returns before isCheck is set, so the load is tried again
                    // on the next frame.
                    return;
                }
				GameObject pc = GameObject.Instantiate(g) as GameObject;
                pc.name = "scap_st5";
                {
                    // Each child scap_st1 to scap_st5 holds one PickEvent. Card n gets
                    // ItemIndexs[n-1] and Num n, and PickEvent uses Num to choose its material and
                    // to recognise the fifth card. ItemIndexs needs at least five entries.
                    Transform t = pc.transform.FindChild("scap_st1");
                    var p = t.GetComponentInChildren<PickEvent>() as PickEvent;
                    p.ItemIndex = ItemIndexs[0];
                    p.Num = 1;
                    p.Is4Rating = Is4Rating;
                }
                {
                    Transform t = pc.transform.FindChild("scap_st2");
                    var p = t.GetComponentInChildren<PickEvent>() as PickEvent;
                    p.ItemIndex = ItemIndexs[1];
                    p.Num = 2;
                    p.Is4Rating = Is4Rating;
                }
                {
                    Transform t = pc.transform.FindChild("scap_st3");
                    var p = t.GetComponentInChildren<PickEvent>() as PickEvent;
                    p.ItemIndex = ItemIndexs[2];
                    p.Num = 3;
                    p.Is4Rating = Is4Rating;
                }
                {
                    Transform t = pc.transform.FindChild("scap_st4");
                    var p = t.GetComponentInChildren<PickEvent>() as PickEvent;
                    p.ItemIndex = ItemIndexs[3];
                    p.Num = 4;
                    p.Is4Rating = Is4Rating;
                }

                {
                    Transform t = pc.transform.FindChild("scap_st5");
                    var p = t.GetComponentInChildren<PickEvent>() as PickEvent;
                    p.ItemIndex = ItemIndexs[4];
                    p.Num = 5;
                    p.Is4Rating = Is4Rating;
                }

                UIItemEffect.SetActive(true, true, ItemIndex, e);
            }
            isCheck = true;
        }
    }
}
