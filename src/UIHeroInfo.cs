/*
 * Keeps a name label, optional star rating and leader badge attached to a character. One of three
 * Init overloads sets the target, height and texts. Start finds the world camera for the target's
 * layer and the GUI camera for this object's layer. LateUpdate then projects a point above the
 * target onto the GUI plane every frame. In UI-character mode the label is instead offset once in
 * local space and never moved again, and after Start, Update destroys the label once the target's
 * Body has HP at or below zero.
 */
using UnityEngine;

public class UIHeroInfo : MonoBehaviour
{
    // 추적 대상의 위치와 오브젝트
    GameObject target;
    /// <summary>
    /// Only the y component is used, as the height above the target before scaling.
    /// </summary>
    protected Vector3 vPos = Vector3.zero;
    float fScale = 1.0f;
    float fAddHeight = 0.5f;

    // 3D 카메라와 2D 카메라
    protected Camera worldCamera;
    protected Camera guiCamera;

    void OnEnable()
    {
        
    }

    void OnDisable()
    {
        Resources.UnloadUnusedAssets();
    }

    // Use this for initialization
    void Start()
    {
        // Init has to run before Start; otherwise target is null here, worldCamera stays unset and
        // LateUpdate never positions the label.
        if (target)
        {
            worldCamera = NGUITools.FindCameraForLayer(target.layer);
        }
        guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        isFirst = true;
    }

    /// <summary>
    /// Once both cameras are cleared, LateUpdate returns early and the label stops following its
    /// target.
    /// </summary>
    public void Delete()
    {
        worldCamera = null;
        guiCamera = null;
    }

    public void Init(GameObject p, float h, string szText)
    {
        target = p;
        vPos = Vector3.zero;
        vPos.y = h;
        fScale = 1.0f;
        SetName(szText);

        transform.FindChild("Rating").gameObject.SetActive(false);
    }

    public void Init(GameObject p, float h, string szName, int level)
    {
        target = p;
        vPos = Vector3.zero;
        vPos.y = h;
        fScale = 1.0f;
        SetName(LangData.Get("Text_Level") + level + " " + szName);

        transform.FindChild("Rating").gameObject.SetActive(false);
    }

    bool isFirst;
    Body tartgetBody;
    bool _isUICharacter = false;
    public void Init(GameObject p, float h, string szName, int rating, int level, bool isUICharacter = false, bool isLeader = false)
    {
        _isUICharacter = isUICharacter;

        target = p;

        tartgetBody = target.GetComponent<Body>();
        
        // A UI character is placed once by adding h to its local y, while a world target stores h
        // in vPos for LateUpdate to use.
        if (isUICharacter)
        {
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            Vector3 _v = transform.localPosition;
            _v.y += h;
            transform.localPosition = _v;
        }
        else
        {
            vPos = Vector3.zero;
            vPos.y = h;
            fScale = 1.0f;
        }


        SetName(LangData.Get("Text_Level") + level + " " + szName);

        string ratingName = string.Empty;
        // Ratings 1 to 7 map to star_01 through star_07. Any other value leaves the name empty,
        // and the texture is assigned only if the load returns one.
        switch (rating)
        {
            case 1: ratingName = "star_01"; break;
            case 2: ratingName = "star_02"; break;
            case 3: ratingName = "star_03"; break;
            case 4: ratingName = "star_04"; break;
            case 5: ratingName = "star_05"; break;
            case 6: ratingName = "star_06"; break;
            case 7: ratingName = "star_07"; break;
        }

        Texture tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.starsimage, ratingName);
        if (tex)
            transform.FindChild("Rating").GetComponent<UITexture>().mainTexture = tex;

        transform.FindChild("LeaderBg").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Leader");
        transform.FindChild("LeaderBg").gameObject.SetActive(isLeader);
    }

    public void SetName(string szName)
    {
        transform.Find("Label").GetComponent<UILabel>().text = szName;
    }
    
    // Update is called once per frame
    void Update()
    {
        // isFirst is set only in Start, so the death check begins after Start has run.
        if (isFirst && tartgetBody != null)
        {
            bool isD = tartgetBody.Stat.HP <= 0f;
            if (isD)
            {
                GameObject.Destroy(gameObject);
            }
        }
    }

    void LateUpdate()
    {
        if(_isUICharacter)
            return;

        if (null == target) return;

        if (null == worldCamera || null == guiCamera) return;

        Vector3 vWorldPos = target.transform.position;

        // Worked example: with target y 10, h 2, fScale 1 and fAddHeight 0.5, the point sits at 10
        // + 2 + 1 + 0.5 = 13.5.
        vWorldPos.y = target.transform.position.y + (vPos.y * fScale) + fScale + fAddHeight;

        // Viewport coordinates are the common space of both cameras, so passing through them maps
        // the 3D point into the GUI camera's world. Zeroing z keeps the label on the UI plane.
        Vector3 vTarget = worldCamera.WorldToViewportPoint(vWorldPos);
        vTarget = guiCamera.ViewportToWorldPoint(vTarget);
        vTarget.z = 0.0f;

        transform.position = vTarget;
    }
}
