/*
 * Shows a modal message with either an Ok button or a Yes/No pair, using child objects found by
 * name in Awake. Show sets the text and style, turns on the children for that style and subscribes
 * a click handler. The click handler unsubscribes, turns the box off and raises Ok, Confirmed or
 * Canceled. Hide unsubscribes all handlers and turns the box off. The static IsActive and the Fade
 * overlay follow the box's visibility.
 */
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    public event System.Action Ok;
    public event System.Action Confirmed;
    public event System.Action Canceled;

    private GameObject _noButton;
    public static MessageBox.Styles Style;
    private UILabel _text;
    private GameObject _yesButton;
    private GameObject _okButton;

    public static MessageBox Instance { get; private set; }
    public static bool IsActive;

    public void OnOk()
    {
        if (Ok != null) Ok();
    }

    public void OnConfirmed()
    {
        if (Confirmed != null) Confirmed();
    }

    public void OnCanceled()
    {
        if (Canceled != null) Canceled();
    }

    void Awake()
    {
        // Every child starts inactive. Children named Text, YesButton, NoButton and OkButton are
        // cached, and any other name is ignored.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActiveRecursively(false);
            switch (child.name)
            {
                case "Text":
                    _text = child.GetComponent<UILabel>();
                    break;

                case "YesButton":
                    _yesButton = child.gameObject;
                    break;

                case "NoButton":
                    _noButton = child.gameObject;
                    break;

                case "OkButton":
                    _okButton = child.gameObject;
                    break;
            }
        }

        Instance = this;
    }

    public static void Show(string text, Styles style = Styles.Default)
    {
        // The text sits 25 units higher for the YesNo style and is centred for Default.
        Instance._text.transform.localPosition = new Vector3(0f, style == Styles.Default ? 0 : 25);
        // Every '$' in the message is shown as '&'.
        Instance._text.text = text.Replace('$', '&');
        // Style is set before SetActive because SetActive reads it to choose which buttons to
        // show.
        Style = style;
        Instance.SetActive(true);
        if (Style == Styles.YesNo)
        {
            UIEventListener.Get(Instance._yesButton).onClick += Instance.OnClick;
            UIEventListener.Get(Instance._noButton).onClick += Instance.OnClick;
        }
        else
        {
            UIEventListener.Get(Instance._okButton).onClick += Instance.OnOkClick;
        }
    }

    void OnOkClick(GameObject go)
    {
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
        // Unsubscribing on click keeps the next Show from stacking a second handler. Hide
        // unsubscribes too.
        UIEventListener.Get(_okButton).onClick -= OnOkClick;
        Instance.SetActive(false);
        OnOk();
    }

    void OnClick(GameObject go)
    {
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
        UIEventListener.Get(_yesButton).onClick -= OnClick;
        UIEventListener.Get(_noButton).onClick -= OnClick;
        SetActive(false);
        // Yes raises Confirmed; any other sender, such as No, raises Canceled.
        if (go == _yesButton)
        {
            OnConfirmed();
        }
        else
        {
            OnCanceled();
        }
    }

    public static void Hide()
    {
        UIEventListener.Get(Instance._yesButton).onClick -= Instance.OnClick;
        UIEventListener.Get(Instance._noButton).onClick -= Instance.OnClick;
        UIEventListener.Get(Instance._okButton).onClick -= Instance.OnOkClick;
        Instance.SetActive(false);
    }

    /// <summary>
    /// Children that don't fit the current Style are forced off: Yes/No under Default and Ok under
    /// YesNo. All other children, including the text, follow value. IsActive and the Fade overlay
    /// mirror value, so Fade.Instance must exist.
    /// </summary>
    private void SetActive(bool value)
    {
        MessageBox.IsActive = value;
        foreach (Transform child in transform)
        {
            if ((child.name == "YesButton" || child.name == "NoButton")
                && Style == Styles.Default
                || child.name == "OkButton" && Style == Styles.YesNo)
            {
                child.gameObject.SetActiveRecursively(false);
            }
            else
            {
                child.gameObject.SetActiveRecursively(value);
            }
        }
        Fade.Instance.gameObject.active = value;
    }

    public enum Styles
    {
        Default = 0,
        YesNo
    }
}
