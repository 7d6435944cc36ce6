/*
 * Redeem panel that checks the typed license key with Gumroad's license verification API. On a
 * successful reply it enables the product in the game state; failures and timeouts leave the state
 * unchanged without a message.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIGumroadRedeem : MonoBehaviour
{
    public InputField inputCode;
    bool canceled;
    bool autoHide = true;

    /// <summary>
    /// Start hides the panel unless Show ran first, then clears autoHide.
    /// </summary>
    void Start()
    {
        if (autoHide)
        {
            gameObject.SetActive(false);
        }
        //so the next hiding is automatic
        autoHide = false;
    }

    public void Show()
    {
        autoHide = false;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Confirm()
    {
        StartCoroutine(CoConfirming());
    }

    IEnumerator CoConfirming()
    {
        var email = inputCode.text;

        yield return true;

        //do the request

        var form = new WWWForm();
        form.AddField("product_permalink", "PRODUCT_PERMALINK_PLACEHOLDER");
        // Leading and trailing whitespace is removed from the input; increment_uses_count is sent
        // as false.
        form.AddField("license_key", email.Trim());
        form.AddField("increment_uses_count", "false");
        using (UnityWebRequest www = UnityWebRequest.Post("https://api.gumroad.com/v2/licenses/verify", form))
        {
            // The request gives up after 10 seconds; isDone is polled once per frame.
            www.timeout = 10;
            www.SendWebRequest();

            while (!www.isDone)
            {
                yield return true;
            }

            if (!www.isNetworkError && !www.isHttpError && IsSuccessResponse(www.downloadHandler.text))
            {
                Debug.Log("License verified");
                Model.State.EnableGumroadProduct("PRODUCT_PERMALINK_PLACEHOLDER");
            }
        }
    }

    /// <summary>
    /// Removes spaces, tabs and line breaks, then looks for "success":true. A body such as {
    /// "success": true } matches, while an empty or null body fails.
    /// </summary>
    static bool IsSuccessResponse(string body)
    {
        if (string.IsNullOrEmpty(body))
        {
            return false;
        }
        string compact = body.Replace(" ", "").Replace("\n", "").Replace("\r", "").Replace("\t", "");
        return compact.Contains("\"success\":true");
    }
}
