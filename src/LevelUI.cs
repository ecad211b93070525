/*
 * Runs the in-level HUD: four corner frames, a pause button, a resurrection button pair, a gold
 * counter and a distance banner, all drawn with the main UI toolkit. Awake sets the singleton and
 * a uniform scale. Init must run after Awake, because it reads Instance and _scale to build the
 * sprites, record their on-screen positions and work out off-screen positions. Show and Hide then
 * toggle every sprite in _elementsUI and slide the frames between those two positions.
 * ChangeGoldCount and ShowRanTable rebuild parts of the HUD later, and the pause and resurrection
 * taps play a click and raise the static events.
 */
using UnityEngine;
using System.Collections.Generic;
using Easing;

public class  LevelUI : MonoBehaviour
{
    public static LevelUI Instance { get; private set; }

    /// <summary>
    /// Off-screen targets for the frames, written at the end of Init from Instance's frame sizes
    /// and the screen size; static, so every caller of the static Hide shares them.
    /// </summary>
    static Vector3 _frameDownLeftPositionHidden;
    static Vector3 _frameDownRightPositionHidden;
    static Vector3 _frameUpLeftPositionHidden;
    static Vector3 _frameUpRightPositionHidden;
    /// <summary>
    /// Off-screen position of the distance banner, set at the end of Init from the banner's height;
    /// it is where ShowRanTable starts and HideRanTable ends.
    /// </summary>
    Vector3 _tableDistancePositionHidden;

    /// <summary>
    /// Every HUD sprite that Show and Hide toggle. Init puts exactly nine fixed sprites first and
    /// the gold text sprites after them; ChangeGoldCount relies on that count of nine.
    /// </summary>
    List<UISprite2> _elementsUI;

    UIButton2 _frameDownLeft;
    Vector3 _frameDownLeftPosition;
    UIButton2 _frameDownRight;
    Vector3 _frameDownRightPosition;
    UIButton2 _frameUpLeft;
    Vector3 _frameUpLeftPosition;
    UIButton2 _frameUpRight;
    Vector3 _frameUpRightPosition;

    UIToolkit _mainUIToolkit;
    UIButton2 _resurrectionOn;
    UIButton2 _resurrectionOff;
    Vector3 _scale;
    UITextButton _tableDistance;
    Vector3 _tableDistancePosition;

    UIButton2 _goldIcon;
    UIHorizontalLayout _goldLayout;
    UIText _font;
    UITextInstance _goldText;

    /// <summary>
    /// Static handler because PauseOn is static; the click plays even when no one subscribes.
    /// </summary>
    static void OnPauseOn(UIButton2 uiButton)
    {
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
        if (PauseOn != null)
            PauseOn();
    }

    static void OnResurrectionOn(UIButton2 uiButton)
    {
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
        if (ResurrectionOn != null)
            ResurrectionOn();
    }

    void Awake()
    {
        Instance = this;
        // Sizes are relative to a 2048x1576 reference. For a 1024x768 screen this gives x = 0.5
        // and y ≈ 0.487.
        _scale = new Vector3(Screen.width / 2048f, Screen.height / 1576f, 1f);
        // Both axes take the smaller factor, so sprites keep their aspect ratio; the 1024x768
        // example becomes (0.487, 0.487).
        _scale = new Vector3(Mathf.Min(_scale.x, _scale.y), Mathf.Min(_scale.x, _scale.y), 1f);
    }

    public void ChangeResurrectionButtonImage()
    {
        // With one or more resurrections the coloured button shows and the gray one hides; with
        // zero it is the other way round.
        UIButton2 hideImg = BonusInfo.Resurrection.Count > 0 ? _resurrectionOff : _resurrectionOn;
        UIButton2 showImg = BonusInfo.Resurrection.Count > 0 ? _resurrectionOn : _resurrectionOff;

        hideImg.hidden = true;
        showImg.hidden = false;
    }

    public void ShowRanTable(int distance)
    {
        // The banner is destroyed and rebuilt rather than having its text changed. It is taken out
        // of _elementsUI first so Show and Hide never touch a destroyed sprite, then put back at
        // its index once rebuilt.
        int tableIndex = _elementsUI.IndexOf(_tableDistance);
        _elementsUI.Remove(_tableDistance);
        _tableDistance.destroy();

        _tableDistance = UITextButton.Create(_mainUIToolkit, "Button.png", "Button.png", 0, 0,
            "Magic", "Magic_0.png", string.Format("{0} m", distance), 0, 0, _scale.y);
        // Size is a fixed share of the screen: 40% wide and 15% high, so 410x115 on a 1024x768
        // screen.
        _tableDistance.setSize(Screen.width * 0.4f, Screen.height * 0.15f);
        _tableDistance.positionFromTop(0, 0);
        _tableDistance.Text.positionCenter();
        _tableDistance.zIndex = 1;

        _elementsUI.Insert(tableIndex, _tableDistance);
        // The new banner slides from its off-screen spot to the on-screen position recorded in
        // Init over 0.5 seconds. The text reads like "250 m" for a distance of 250.
        _tableDistance.positionFromTo(0.5f, _tableDistancePositionHidden, _tableDistancePosition, Linear.easeIn);

        // HideRanTable is handed over with a delay of 1.5, which is longer than the 0.5-second
        // slide-in.
        this.DelayedStart(HideRanTable, 1.5f);
    }

    void HideRanTable()
    {
        // Reverses the slide-in. The banner is only moved off-screen; its hidden flag is left as
        // it is.
        _tableDistance.positionFromTo(0.5f, _tableDistancePosition, _tableDistancePositionHidden, Linear.easeIn);
    }

    /// <summary>
    /// Static, so it needs Instance and a finished Init. When animated is false the time is 0 and
    /// the frames jump straight to their hidden positions. Unlike Show, this does not scale the
    /// time by Time.timeScale.
    /// </summary>
    public static void Hide(bool animated, float time = 0.5f)
    {
        if (!animated)
            time = 0;
        // The frames are in this list too, so they are flagged hidden before their slide starts.
        foreach (UISprite2 sprite in Instance._elementsUI)
            sprite.hidden = true;

        Instance._frameDownLeft.positionFromTo(time, Instance._frameDownLeftPosition, _frameDownLeftPositionHidden, Linear.easeIn);
        Instance._frameDownRight.positionFromTo(time, Instance._frameDownRightPosition, _frameDownRightPositionHidden, Linear.easeIn);
        Instance._frameUpLeft.positionFromTo(time, Instance._frameUpLeftPosition, _frameUpLeftPositionHidden, Linear.easeIn);
        Instance._frameUpRight.positionFromTo(time, Instance._frameUpRightPosition, _frameUpRightPositionHidden, Linear.easeIn);
    }

    /// <summary>
    /// The frames are built first because the pause, resurrection and gold sprites are parented to
    /// them. Each on-screen position is read right after positioning. The off-screen positions come
    /// last because they need the final sprite sizes.
    /// </summary>
    public void Init()
    {
        _mainUIToolkit = UIToolkitContainer.Instance.MainUIToolkit;

        _frameDownLeft = UIButton2.create(_mainUIToolkit, "FrameDownLeft.png", "FrameDownLeft.png", 0, 0);
        _frameDownLeft.scale = _scale;
        _frameDownLeft.positionFromBottomLeft(0, -0.001f);
        _frameDownLeftPosition = _frameDownLeft.position;
        _frameDownLeft.hidden = true;

        _frameDownRight = UIButton2.create(_mainUIToolkit, "FrameDownRight.png", "FrameDownRight.png", 0, 0);
        _frameDownRight.scale = _scale;
        _frameDownRight.positionFromBottomRight(0, 0);
        _frameDownRightPosition = _frameDownRight.position;
        _frameDownRight.hidden = true;

        _frameUpLeft = UIButton2.create(_mainUIToolkit, "FrameUpLeft.png", "FrameUpLeft.png", 0, 0);
        _frameUpLeft.scale = _scale;
        _frameUpLeft.positionFromTopLeft(0, -0.001f);
        _frameUpLeft.zIndex = 10f;
        _frameUpLeftPosition = _frameUpLeft.position;

        _frameUpRight = UIButton2.create(_mainUIToolkit, "FrameUpRight.png", "FrameUpRight.png", 0, 0);
        _frameUpRight.scale = _scale;
        _frameUpRight.positionFromTopRight(0, 0);
        _frameUpRightPosition = _frameUpRight.position;
        _frameUpRight.hidden = true;

        UIButton2 _pauseButton = UIButton2.create(_mainUIToolkit, "PauseButton.png", "PauseButton.png", 0, 0);
        _pauseButton.scale = _scale;
        // Parented to the down-right frame, so it moves with that frame when it slides.
        _pauseButton.parentUIObject = _frameDownRight;
        _pauseButton.positionFromBottomRight(0.02f, 0.1f);
        _pauseButton.onTouchUpInside += OnPauseOn;
        _pauseButton.zIndex = 0;
        _pauseButton.hidden = true;


        // Player.Instance must already exist, because the starting text is its RunningDistance.
        _tableDistance = UITextButton.Create(_mainUIToolkit, "Button.png", "Button.png", 0, 0,
            "Magic", "Magic_0.png", Player.Instance.RunningDistance.ToString(), 0, 0, _scale.y);
        _tableDistance.setSize(Screen.width * 0.4f, Screen.height * 0.15f);
        _tableDistance.positionFromTop(0, 0);
        // This is the resting position the banner slides to in ShowRanTable and back from in
        // HideRanTable.
        _tableDistancePosition = _tableDistance.position;
        _tableDistance.Text.positionCenter();
        _tableDistance.zIndex = 1;
        _tableDistance.hidden = true;


        // Both resurrection buttons sit at the same spot under the down-left frame, and exactly
        // one of them starts unhidden.
        bool iShowUpResButton = BonusInfo.Resurrection.Count > 0;

        _resurrectionOn = UIButton2.create(_mainUIToolkit, "ResurrectionButton.png", "ResurrectionButton.png", 0, 0);
        _resurrectionOn.scale = _scale;
        _resurrectionOn.parentUIObject = _frameDownLeft;
        _resurrectionOn.positionFromBottomLeft(0.02f, 0.1f);
        _resurrectionOn.onTouchUpInside += OnResurrectionOn;
        _resurrectionOn.zIndex = 0;
        _resurrectionOn.hidden = !iShowUpResButton;

        // The gray version gets no touch handler, so tapping it does nothing.
        _resurrectionOff = UIButton2.create(_mainUIToolkit, "ResurrectionButtonGray.png", "ResurrectionButtonGray.png", 0, 0);
        _resurrectionOff.scale = _scale;
        _resurrectionOff.parentUIObject = _frameDownLeft;
        _resurrectionOff.positionFromBottomLeft(0.02f, 0.1f);
        _resurrectionOff.zIndex = 0;
        _resurrectionOff.hidden = iShowUpResButton;




        _goldIcon = UIButton2.create(_mainUIToolkit, "Coin.png", "Coin.png", 0, 0);
        _goldIcon.scale = _scale;
        _goldIcon.parentUIObject = _frameUpLeft;
        _goldIcon.positionFromTopLeft(0.05f, 0.04f);
        _goldIcon.zIndex = 0;
        _goldIcon.hidden = true;


        // Text scale uses the width alone against 2048, so a 1024-wide screen gives 0.5.
        float scaleFont = Screen.width / 2048f;
        _goldLayout = new UIHorizontalLayout(2);
        _goldLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.alignMakeSpaceBetweenEachObject;
        _goldLayout.parentUIObject = _frameUpLeft;
        // Puts the gold number to the right of the coin: the icon's width plus 5, moved vertically
        // by -6 scaled by font size.
        _goldLayout.position = _goldIcon.position + new Vector3(_goldIcon.width + 5, -6 * scaleFont);

        _goldLayout.zIndex = 5;
        _font = new UIText(_mainUIToolkit, "Kelmscot", "Kelmscot_0.png");
        _goldText = _font.addTextInstance("0", 0f, 0f);
        _goldText.textScale = scaleFont;
        _goldText.zIndex = 0;

        _goldLayout.addChild(_goldText.textSprites.ToArray());

        // These nine entries must stay first and in this count; ChangeGoldCount keeps indices 0–8
        // and swaps out everything after them.
        _elementsUI = new List<UISprite2>
                          {
                              _frameDownLeft,
                              _frameDownRight,
                              _frameUpLeft,
                              _frameUpRight,
                              _pauseButton,
                              _tableDistance,
                              _resurrectionOn,
                              _resurrectionOff,
                              _goldIcon
                          };

        _elementsUI.AddRange(_goldText.textSprites);

        // Left frames move left by their width and right frames move past the right edge. The down
        // frames drop below the screen bottom, since y runs negative downward here, and the up
        // frames rise above the top.
        _frameDownLeftPositionHidden = new Vector3(-Instance._frameDownLeft.width, -Screen.height - Instance._frameDownLeft.height);
        _frameDownRightPositionHidden = new Vector3(Screen.width + Instance._frameDownRight.width, -Screen.height - Instance._frameDownLeft.height);
        _frameUpLeftPositionHidden = new Vector3(-Instance._frameUpLeft.width, Instance._frameUpLeft.height);
        _frameUpRightPositionHidden = new Vector3(Screen.width + Instance._frameUpRight.width, Instance._frameUpRight.height);
        // The banner keeps its x and moves up by its own height, to just above the top edge.
        _tableDistancePositionHidden = new Vector3(_tableDistance.position.x, _tableDistance.height);
    }

    /// <summary>
    /// Takes the old character sprites out of the layout, sets the new text, then adds the current
    /// sprites. It also cuts _elementsUI back to its nine fixed entries and appends the new gold
    /// sprites, so Show and Hide reach them.
    /// </summary>
    public void ChangeGoldCount(int newValue)
    {
        foreach (var sprite in _goldText.textSprites)
        {
            _goldLayout.removeChild(sprite, false);
        }

        _goldText.text = newValue.ToString();
        // The depth is set again after the text changes, so the current sprites carry it.
        _goldText.zIndex = 0;
        _goldLayout.addChild(_goldText.textSprites.ToArray());

        _elementsUI.RemoveRange(9, _elementsUI.Count - 9);
        _elementsUI.AddRange(_goldText.textSprites);

    }

    /// <summary>
    /// An animated time is multiplied by Time.timeScale, so 0.5 at a timeScale of 0.5 gives 0.25.
    /// When animated is false the time is 0.
    /// </summary>
    public void Show(bool animated, float time = 0.5f)
    {
        if (animated)
            time *= Time.timeScale;
        else
            time = 0;
            
        foreach (UISprite2 sprite in _elementsUI)
        {
            // The resurrection pair follows the current count, as in
            // ChangeResurrectionButtonImage; every other sprite is unhidden.
            if (sprite == Instance._resurrectionOff)
                sprite.hidden = BonusInfo.Resurrection.Count > 0;
            else if (sprite == Instance._resurrectionOn)
                sprite.hidden = BonusInfo.Resurrection.Count == 0;
            else
                sprite.hidden = false;
        }

        // The banner is hidden again because only ShowRanTable brings it up.
        _tableDistance.hidden = true;

        Instance._frameDownLeft.positionFromTo(time, _frameDownLeftPositionHidden, _frameDownLeftPosition, Linear.easeIn);
        Instance._frameDownRight.positionFromTo(time, _frameDownRightPositionHidden, _frameDownRightPosition, Linear.easeIn);
        Instance._frameUpLeft.positionFromTo(time, _frameUpLeftPositionHidden, _frameUpLeftPosition, Linear.easeIn);
        Instance._frameUpRight.positionFromTo(time, _frameUpRightPositionHidden, _frameUpRightPosition, Linear.easeIn);
    }

    /// <summary>
    /// Raised only by the static button handlers above; subscribers must unsubscribe themselves,
    /// since the events are static.
    /// </summary>
    public static event System.Action PauseOn;
    public static event System.Action ResurrectionOn;
}
