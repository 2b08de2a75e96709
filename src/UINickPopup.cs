/*
 * Lets the player type a new nickname for a shop product and buy it. SetActive(true, index, price)
 * stores the product index and price before Start shows the price. The yes button checks the typed
 * name with CheckNickName, and only a valid name sends the purchase request. The popup stays open
 * until it is closed with SetActive(false, ...).
 */
using UnityEngine;
using System.Text;

/// <summary>
/// Nickname change bought in the shop (product type 1101): the new name is typed into "Input",
/// checked by the same rules as the first nickname (4-24 UTF-8 bytes, no banned word, no special
/// character; the reason shows in "Error"), and yes buys the product with it. The reply stores
/// the new name and closes the popup.
/// </summary>
public class UINickPopup : MonoBehaviour
{
    static UINickPopup s_inst;

    /// <summary>
    /// Passed back unchanged with the purchase request, and -1 until SetActive sets it.
    /// </summary>
    int productIndex = -1;
    /// <summary>
    /// Only displayed; the request itself does not carry it.
    /// </summary>
    float price = 0;

    static UINickPopup Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UINickPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UINickPopup";
                CFunc.UIChildAttach(go);
                // The negative z places this popup in front of screens at z 0.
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

        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_1160");
        transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_1161");
        transform.FindChild("Price").GetComponent<UILabel>().text = price.ToString();
        transform.FindChild("Error").GetComponent<UILabel>().text = string.Empty;
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("yes"))
        {
            string nick = transform.FindChild("Input").GetComponent<UIInput>().value;
            if (CheckNickName(nick))
            {
                // The popup stays open after the request is sent.
                SingletonMono<Managers>.I.Web.SendBuyProductNickName(nick, productIndex);
            }
        }
        else if (UIButton.current.name.Equals("no"))
        {
            SetActive(false, productIndex);
        }
    }

    bool CheckNickName(string nick)
    {
        UILabel text = transform.FindChild("Error").GetComponent<UILabel>();

        // An empty name is rejected without any message, and any earlier error text is cleared.
        if (nick == string.Empty)
        {
            text.text = string.Empty;
            return false;
        }

        // The name is measured in UTF-8 bytes, not characters. "ab" is 2 bytes and fails the
        // minimum of 4. Two Hangul syllables take 3 bytes each, so they make 6 bytes and pass.
        // Nine of them make 27 bytes and exceed 24.
        int count = Encoding.UTF8.GetBytes(nick).Length;
        if (count < 4)
        {
            text.text = LangData.Get("Text_1162");
            return false;
        }
        if (count > 24)
        {
            text.text = LangData.Get("Text_1163");
            return false;
        }

        // A non-null result from the banned-word lookup, or any special character, shows the same
        // message.
        if (DData.CheckCompare(nick) != null || CFunc.IsContainsSpecialText(nick))
        {
            text.text = LangData.Get("Text_1226");
            return false;
        }

        text.text = string.Empty;
        return true;
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UINickPopup GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive, int ProductIndex, float SellPrice = 0)
    {
        UINickPopup pInst = null;
        if (bActive)
        {
            pInst = Inst;
            // Both values are stored before Start runs, so the price label reads the value passed
            // here.
            pInst.productIndex = ProductIndex;
            pInst.price = SellPrice;
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);

                Destroy(pInst.gameObject);
            }
        }
    }
}
