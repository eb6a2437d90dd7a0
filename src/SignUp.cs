/*
 * Guest registration form. On a valid nickname it stores the nickname and chosen avatar in
 * PlayerProfile, sends authMessage to authTarget, clears the field and hides itself. A valid
 * nickname has at least six characters, does not start with a digit, and contains only ASCII
 * letters, digits and square brackets.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class SignUp : MonoBehaviour
{
    const int MAX_LENGTH = 12;
    public GameObject authTarget;
    public InputField inputField;
    public Image avatarField;
    public Sprite[] avatarSprites;
    public Text errorText;

    int avatar_Index;
    string authMessage = "BtnRegisterNewGuest";

    public void RegisterGuest()
    {
        // When authTarget is null, a valid name does nothing and no error is shown.
        if (IsValidNickName(inputField.text))
        {
            if (authTarget != null)
            {
                PlayerProfile.Nickname = inputField.text;
                PlayerProfile.AvatarIndex = avatar_Index;
                authTarget.SendMessage(authMessage, SendMessageOptions.DontRequireReceiver);
                inputField.text = string.Empty;
                gameObject.SetActive(false);
            }
        }
        else
        {
            errorText.text = "Nickname is invalid!";
        }

    }

    void OnAvatarChange(string index)
    {
        int i = 0;
        // TryParse leaves i at 0 on failure, so non-numeric input selects the first avatar. A
        // number beyond avatarSprites throws on the next line.
        int.TryParse(index, out i);

        avatar_Index = i;
        avatarField.sprite = avatarSprites[i];
    }

    void ClosePanel()
    {
        GetComponent<Animator>().Play("CloseLoginPanel");
    }

    public static bool IsValidNickName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        // Six characters is the minimum: "abc12" is rejected and "abc123" passes.
        if (name.Length < 6)
        {
            return false;
        }

        if (IsFirstWordNumber(name))
        {
            return false;
        }

        if (!IsContainOnlyAlphaNum(name))
        {
            return false;
        }

        return true;
    }

    public static bool IsFirstWordNumber(string text)
    {
        MatchCollection matchCollection = Regex.Matches(text, @"^\d");
        return matchCollection.Count > 0;
    }

    public static bool IsContainOnlyAlphaNum(string text)
    {
        // Anchored at both ends, so one disallowed character anywhere fails the whole name. An
        // empty string would match, but IsValidNickName rejects it earlier.
        MatchCollection matchCollection = Regex.Matches(text, @"^[A-Za-z0-9\[\]]*$");
        return matchCollection.Count > 0;
    }
}
