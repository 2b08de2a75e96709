/*
 * Draws a one- or two-stage skill charge gauge. InitSkillGauge must run first, because it picks
 * the bar layout from the two thresholds and caches the sprites that SetValue, Dead and the fill
 * coroutine use. Each stage has a back sprite that jumps straight to the new level and a front
 * sprite that follows it. When the value drops, both sprites jump; when it rises, the front climbs
 * in a coroutine. Effect objects show while a stage is full.
 */
using UnityEngine;
using System.Collections;

public class UISkillGauge : MonoBehaviour {

    /// <summary>
    /// Number of stages shown: 2, 1 or 0. SetValue, Dead and the coroutine all branch on it.
    /// </summary>
    int nHavekillCount = 0;

    public GameObject skillBar0;
    public GameObject skillBar1;

    public GameObject skillEffect0;
    public GameObject skillEffect1;

    UISprite back;

    UISprite skillGauge1;
    UISprite skillGauge1Back;

    UISprite skillGauge2;
    UISprite skillGauge2Back;

    int nSkill1Max = 0;
    int nSkill2Max = 0;

    /// <summary>
    /// Last value passed to SetValue. Comparing against it decides whether the front sprites jump
    /// or animate.
    /// </summary>
    float fCurrentValue = 0;

    public void InitSkillGauge(int skill1Max, int skill2Max)
    {
        skillEffect0.SetActive(false);
        skillEffect1.SetActive(false);

        nSkill1Max = skill1Max;
        nSkill2Max = skill2Max;

        // Two stages need both thresholds positive. The second stage covers the range from
        // skill1Max up to skill2Max.
        if (skill1Max > 0 && skill2Max > 0)
        {
            fCurrentValue = skill1Max;
            nHavekillCount = 2;
            skillBar0.SetActive(false);
            skillBar1.SetActive(true);

            back = skillBar1.transform.FindChild("Back").GetComponent<UISprite>();
            back.spriteName = "skill_bar_shot00";
            skillGauge1 = skillBar1.transform.FindChild("Skill1").GetComponent<UISprite>();
            skillGauge1.fillAmount = 1.0f;
            skillGauge1Back = skillBar1.transform.FindChild("Skill1Back").GetComponent<UISprite>();
            skillGauge1Back.fillAmount = 0.0f;

            skillGauge2 = skillBar1.transform.FindChild("Skill2").GetComponent<UISprite>();
            skillGauge2.fillAmount = 0.0f;
            skillGauge2Back = skillBar1.transform.FindChild("Skill2Back").GetComponent<UISprite>();
            skillGauge2Back.fillAmount = 0.0f;

            if (skillEffect0.activeSelf == false)
                skillEffect0.SetActive(true);


        }
        else if(skill1Max > 0)
        {
            fCurrentValue = skill1Max;
            nHavekillCount = 1;
            skillBar0.SetActive(true);
            skillBar1.SetActive(false);

            back = skillBar0.transform.FindChild("Back").GetComponent<UISprite>();
            back.spriteName = "skill_bar_Long00";
            skillGauge1 = skillBar0.transform.FindChild("Skill1").GetComponent<UISprite>();
            skillGauge1.fillAmount = 1.0f;
            skillGauge1Back = skillBar0.transform.FindChild("Skill1Back").GetComponent<UISprite>();
            skillGauge1Back.fillAmount = 1.0f;

            skillGauge2 = null;
            skillGauge2Back = null;

            if (skillEffect0.activeSelf == false)
                skillEffect0.SetActive(true);
        }
        else
        {
            // When neither threshold is positive, both bars are hidden and the sprite references
            // are cleared. SetValue and Dead then change no gauge sprites.
            fCurrentValue = 0;
            nHavekillCount = 0;
            skillBar0.SetActive(false);
            skillBar1.SetActive(false);

            back = null;
            skillGauge1 = null;
            skillGauge1Back = null;
            skillGauge2 = null;
            skillGauge2Back = null;
        }
    }

    public void SetValue(float value)
    {
        if (fCurrentValue == value)
            return;

        // Stops a running fill so that it cannot keep raising a front sprite past a value that was
        // just lowered.
        StopAllCoroutines();

        if (nHavekillCount == 2)
        {
            // Worked example: with skill1Max 100 and skill2Max 250, a value of 175 gives 1.75 for
            // stage one, so it is full and effect0 is shown. Stage two gets (175-100)/(250-100) =
            // 0.5.
            float valueTemp = value / nSkill1Max;

            if (valueTemp >= 1)
            {
                if (skillEffect0.activeSelf == false)
                    skillEffect0.SetActive(true);

                skillGauge1Back.fillAmount = 1;

                if (fCurrentValue > value)
                {
                    skillGauge1.fillAmount = 1;
                }
            }
            else
            {
                if (skillEffect0.activeSelf == true)
                    skillEffect0.SetActive(false);

                skillGauge1Back.fillAmount = valueTemp;
                if (fCurrentValue > value)
                {
                    skillGauge1.fillAmount = valueTemp;
                }
            }

            float tempValue = value - nSkill1Max;
            float tempMaxValue = nSkill2Max - nSkill1Max;

            valueTemp = tempValue / tempMaxValue;
            skillGauge2Back.fillAmount = valueTemp;

            if (fCurrentValue > value)
            {
                skillGauge2.fillAmount = valueTemp;
            }

            if (valueTemp >= 1)
            {
                if (skillEffect1.activeSelf == false)
                    skillEffect1.SetActive(true);
            }
            else
            {
                if (skillEffect1.activeSelf == true)
                    skillEffect1.SetActive(false);
            }
        }
        else if (nHavekillCount == 1)
        {
            float valueTemp = value / nSkill1Max;

            skillGauge1Back.fillAmount = valueTemp;

            if (fCurrentValue > value)
            {
                skillGauge1.fillAmount = valueTemp;
            }

            // Effect0 is shown only when the ratio is exactly 1.
            if (valueTemp == 1)
            {
                if (skillEffect0.activeSelf == false)
                    skillEffect0.SetActive(true);
            }
            else
            {
                if (skillEffect0.activeSelf == true)
                    skillEffect0.SetActive(false);
            }
        }

        // The back sprites already show the new level; on a rise only the fronts are animated
        // toward it from their current fill.
        if (fCurrentValue < value)
        {
            FillGaugeSkill(value);
        }

        fCurrentValue = value;
    }

    /// <summary>
    /// Empties every gauge, hides both effects and swaps the back sprite to the 01 variant for the
    /// current layout. With no stages, back is null and the switch skips it.
    /// </summary>
    public void Dead()
    {
        StopAllCoroutines();

        if (skillGauge1 != null)
            skillGauge1.fillAmount = 0;
        if (skillGauge2 != null)
            skillGauge2.fillAmount = 0;

        if (skillGauge1Back != null)
            skillGauge1Back.fillAmount = 0;
        if (skillGauge2Back != null)
            skillGauge2Back.fillAmount = 0;

        skillEffect0.SetActive(false);
        skillEffect1.SetActive(false);

        switch(nHavekillCount)
        {
            case 2:
                back.spriteName = "skill_bar_shot01";
                break;

            case 1:
                back.spriteName = "skill_bar_Long01";
                break;
        }
    }

    void FillGaugeSkill(float Value)
    {
        // StartCoroutine fails on an inactive object, so a rise while hidden leaves the front
        // sprites at their old fill until a later SetValue moves them.
        if (gameObject.activeSelf)
        {
            StartCoroutine(FillGaugeSkillEffect(Value));
        }
    }

    /// <summary>
    /// Adds 0.02 every 0.02 seconds, so going from empty to full takes 50 steps, about one second,
    /// and the last step can pass the target by up to 0.02. The second stage starts filling only
    /// after the first has reached its target.
    /// </summary>
    IEnumerator FillGaugeSkillEffect(float Value)
    {
        if (nHavekillCount == 2) // 두개 게이지 
        {
            float fValue = Value / nSkill1Max; 
            if (fValue >= 1f) fValue = 1f;
            while (skillGauge1.fillAmount < fValue)
            {
                skillGauge1.fillAmount += 0.02f;
                yield return new WaitForSeconds(0.02f);
            }
            float tempValue = Value - nSkill1Max;
            float tempMaxValue = nSkill2Max - nSkill1Max;
            fValue = tempValue / tempMaxValue;
            if (fValue >= 1f) fValue = 1f;
            while (skillGauge2.fillAmount < fValue)
            {
                skillGauge2.fillAmount += 0.02f;
                yield return new WaitForSeconds(0.02f);
            }
        }
        else if (nHavekillCount == 1) // 한개 게이지 
        {
            float fValue = Value / nSkill1Max;
            if (fValue >= 1f) fValue = 1f;
            while (skillGauge1.fillAmount < fValue)
            {
                skillGauge1.fillAmount += 0.02f;
                yield return new WaitForSeconds(0.02f);
            }
        } 
    }
}
