/*
 * Runs the chat panel. FeedTextToChatHistory adds a bubble under contentHeader for each chat line.
 * Show, Hide and Toggle start a scale tween that Update plays through
 * AnimationStatics.PopupShowHideCurve. Showing registers the panel with the BackButtonManager
 * found in Awake, and hiding removes it. Only the first instance to wake is kept in the static
 * instance field.
 */
using UnityEngine;

public class ChatManager : MonoBehaviour {

    public GameObject[] chatBubblePrefabs;
    public RectTransform contentHeader;

    public static ChatManager instance = null;

    private bool isOpen = false;
    private float timer = 0f;
    private float animTime = 0.75f;
    private bool isTweening = false;
    private int direction = 0;

    private RectTransform rectTransform;
    private BackButtonManager backBtnMgr;

    void Awake()
    {
        if (instance == null)
            instance = this;
        

        rectTransform = this.GetComponent<RectTransform>();
        backBtnMgr = GameObject.FindObjectOfType<BackButtonManager>();
    }

    public void FeedTextToChatHistory (string chatText)
    {
        // The split keeps at most three parts, so colons inside the message stay in it:
        // "Ann:Bob:hi:there" gives Ann, Bob and "hi:there". The text needs at least two colons.
        // The first prefab is used when the first two fields match.
        string[] keys = chatText.Split(new[] { ':' }, 3);
        GameObject prefab = keys[0] == keys[1] ? chatBubblePrefabs[0] : chatBubblePrefabs[1];
        GameObject chatBubbles = (GameObject)Instantiate(prefab);
        chatBubbles.GetComponent<ChatBubble>().SetChatBubble(keys[1], keys[2]);
        // Local scale is reset to 1 after parenting, so the bubble ends at unit scale under
        // contentHeader.
        chatBubbles.GetComponent<RectTransform>().SetParent(contentHeader);
        chatBubbles.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
    }

    public void ClosePanel()
    {
        Hide();
    }

    public void ToggleChatBox()
    {
        if (isOpen)
            Hide();
        else
            Show();
    }

    void Update ()
    {
        if (isTweening)
        {
            timer += Time.deltaTime;
            // Once animTime is reached, the scale is set exactly to 0 or 1 rather than left at the
            // last curve value, and the tween stops.
            if (timer >= animTime)
            {
                if (direction == -1)
                {
                    rectTransform.localScale = new Vector3(0f, 0f, 1f);
                    isTweening = false;
                }
                else
                {
                    rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    isTweening = false;
                }
            }
            else
            {
                // At 0.15 s of 0.75 s, t is 0.2. When hiding it becomes 0.8, so a hide plays the
                // show curve in reverse.
                float t = timer / animTime;
                if (direction == -1)
                    t = 1f - t;

                float s = AnimationStatics.PopupShowHideCurve.Evaluate(t);
                rectTransform.localScale = new Vector3(s, s, 1f);
            }
        }
    }

    public void Show()
    {
        isOpen = true;
        isTweening = true;
        direction = 1;
        timer = 0f;

        if (backBtnMgr != null)
            backBtnMgr.AddDialogBoxes(this.gameObject);
    }

    public void Hide()
    {
        isOpen = false;
        isTweening = true;
        direction = -1;
        timer = 0f;

        if (backBtnMgr != null)
            backBtnMgr.RemoveDialogBox(this.gameObject);
    }

    public void Toggle()
    {
        if (isOpen)
            Hide();
        else
            Show();
    }
}
