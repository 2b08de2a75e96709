/*
 * Holds the reward list for random box openings and plays the box effect one group of five at a
 * time. Initialize creates an empty RandomBoxInfos list for other code to fill, and Delete empties
 * and releases it. Each RandomBoxPlay call makes the randombox effect and sets its EffectUIload as
 * a shop random box. It then copies the MobIndex of the next five entries into ItemIndexs and
 * advances RandomBoxPlayCount so the next call reads the following five.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
    public List<RandomBoxInfo> RandomBoxInfos;
    public int RandomBoxMaxCount
    {
        get
        {
            return _RandomBoxMaxCount;
        }
        set
        {
            _RandomBoxMaxCount = value;
        }
    }
    int _RandomBoxMaxCount;
    public int RandomBoxPlayCount
    {
        get
        {
            return _RandomBoxPlayCount;
        }
        set
        {
            _RandomBoxPlayCount = value;
        }
    }
    int _RandomBoxPlayCount;

    public bool Is4Rating = false;

    // Use this for initialization
    void Start()
    {
    }

    public void Initialize()
    {
        RandomBoxInfos = new List<RandomBoxInfo>();
    }

    public void Delete()
    {
        if (RandomBoxInfos != null)
        {
            RandomBoxInfos.Clear();
            RandomBoxInfos = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void RandomBoxPlay()
    {
        GameObject randomBoxTarget = Resources.Load("Effect/randombox") as GameObject;
        if (randomBoxTarget == null)
        {
            return;
        }
        GameObject RandomBox = (GameObject)Instantiate(randomBoxTarget);
        RandomBox.name = "StickerEffect";
        RandomBox.transform.localPosition = new Vector3(0f, 0.5f, 0f);

        RandomBox.GetComponent<EffectUIload>().ItemIndex = -1;
        RandomBox.GetComponent<EffectUIload>().e = EUtil.RandomBoxEffectType.Shop;
        RandomBox.GetComponent<EffectUIload>().isRandomBox = true;
        RandomBox.GetComponent<EffectUIload>().Is4Rating = this.Is4Rating;
        // The offset comes from the play counter on the Managers singleton's EffectMgr. With a
        // count of 2, entries 10 to 14 fill ItemIndexs slots 0 to 4.
        int add = SingletonMono<Managers>.I.EffectMgr._RandomBoxPlayCount * 5;
        int tLoopCount = 0;
        for (int i = add; i < add + 5; i++)
        {
            // A null entry leaves its slot untouched, but tLoopCount still advances, so slots stay
            // matched to their entries.
            if (RandomBoxInfos[i] != null)
            {
                RandomBox.GetComponent<EffectUIload>().ItemIndexs[tLoopCount] = RandomBoxInfos[i].MobIndex;
            }
            tLoopCount++;
        }


        Renderer[] renderers = RandomBox.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            // A lightmapIndex of -1 stops every renderer in the effect from using baked lightmaps.
            rend.GetComponent<Renderer>().lightmapIndex = -1;
        }

        SingletonMono<Managers>.I.EffectMgr._RandomBoxPlayCount++;
    }


    public class RandomBoxInfo
    {
        public int index;
        public EUtil.RewardType type;
        public int MobIndex;
        public RandomBoxInfo()
        {
            index = 0;
            type = EUtil.RewardType.CardPackageItem1_3;
            MobIndex = -1;
        }
    }
}
