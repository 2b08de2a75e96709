/*
 * Spawns floating labels under the HUD's "DamageInfos" object. AddDamageText and AddBuffText each
 * make a new copy of the UIDamageLabel prefab, parent it under that root and pass the target and
 * values to the label to show. The root and the prefab are looked up lazily on first use, so both
 * calls work even if Initialize never ran. Delete only drops the root reference, so the next call
 * looks it up again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DamageTextManager : MonoBehaviour
{
    GameObject _root, _damageLabel;

	public virtual void Initialize ()
	{
        _root = CFunc.GetChild(CFunc.GetHUD(), "DamageInfos");
	}

    public void AddDamageText(Body pTarget, bool isPlayer, EUtil.DamageType dType, float damageAmount)
    {
        if (_root == null) _root = CFunc.GetChild( CFunc.GetHUD(), "DamageInfos");
        if (_damageLabel == null)
        {
            // The prefab is cached in this field, so it is loaded from Resources only once.
            _damageLabel = Resources.Load("UI/UIDamageLabel", typeof(GameObject)) as GameObject;
        }

        GameObject goLabel = (GameObject)GameObject.Instantiate(_damageLabel);
        UIDamageLabel uiLabel = goLabel.GetComponent<UIDamageLabel>();
        uiLabel.transform.parent = _root.transform;

        // Damage is rounded down before display, so 12.9 shows as 12 and -0.5 as -1.
        int iCount = (int)Math.Floor(damageAmount);
        if (iCount > 0)
        {
            uiLabel.Setup(pTarget, isPlayer, dType, iCount);
        }
        else
        {
            uiLabel.Setup(pTarget, isPlayer, dType, iCount);
        }
    }

    public void AddBuffText(Body pTarget, string buffName, EUtil.BuffEffectKind buffKind)
    {
        if (_root == null) _root = CFunc.GetChild(CFunc.GetHUD(), "DamageInfos");
        if (_damageLabel == null)
        {
            _damageLabel = Resources.Load("UI/UIDamageLabel", typeof(GameObject)) as GameObject;
        }

        GameObject goLabel = (GameObject)GameObject.Instantiate(_damageLabel);
        UIDamageLabel uiLabel = goLabel.GetComponent<UIDamageLabel>();
        uiLabel.transform.parent = _root.transform;

        uiLabel.SetBuff(pTarget, buffName, buffKind);
	}

	public void Clear ()
	{
	}

    void SetupBuffText()
    {
    }

    public virtual void Delete ()
	{
        _root = null;
    }

    void Update ()
	{
    }
}
