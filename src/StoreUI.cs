/*
 * Runs the store screen. It hooks the buy and arrow events of every PurchaseObject, lays the pages
 * out in a horizontal strip and scrolls that strip one page at a time by arrows or swipes. Each
 * scroll tweens the strip to the start position plus the index times the step. OnEnable lays out
 * the strip after a short delay and subscribes to drag and gold events at the end of the frame;
 * BackClicked and OnDestroy unsubscribe. While a message box from a buy result is open, dragging
 * is detached, and the box's Ok, Confirmed or Canceled handler restores it.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class StoreUI : MonoBehaviour
{
    #region Inspector

    public PurchaseTypeIconPair[] Icons;
    public GameObject PurchasePrefab;
    public Camera Camera;

    private GameObject _purchaseList;
    private GameObject _goldLabel;
    private GameObject _goldCounter;
    /// <summary>
    /// Strip position at which page 0 is centred; page i is centred at this x plus i times
    /// _purchaseStep.
    /// </summary>
    private Vector3 _purchaseStartPosition;
    /// <summary>
    /// Distance between neighbouring pages, child 0 x minus child 1 x, so it is positive when later
    /// pages sit to the left.
    /// </summary>
    private float _purchaseStep;

    [Serializable]
    public class PurchaseTypeIconPair
    {
        public GameObject Prefab;
        public PurchaseIcon Type;
    }

    #endregion

    /// <summary>
    /// Index of the page in view; every handler that changes it keeps it between 0 and the
    /// PurchaseObject count minus one.
    /// </summary>
    private int _currentIndex = 0;

    private Vector2 _dragStartPos;
    private float _swipeThreshold;

    private void Awake()
    {
        _goldLabel = GameObject.Find("GoldLabel");
        _goldCounter = GameObject.Find("GoldCounter");
        _purchaseList = GameObject.Find("PurchasesList");
        // One eighth of the screen width, for example 100 pixels on an 800-pixel screen; shorter
        // drags snap back to the current page.
        _swipeThreshold = Screen.width / 8f;
        UIEventListener.Get(GameObject.Find("BackButton")).onClick += BackClicked;

        // Only pages that are active at Awake get these handlers, because GetAll finds no inactive
        // ones.
        var purchases = PurchaseObject.GetAll();
        foreach (var purchaseObject in purchases)
        {
            purchaseObject.BuyClicked += PurchaseOnBuyClicked;
            purchaseObject.NextClicked += NextItemClicked;
            purchaseObject.PrevClicked += PrevItemClicked;
        }
    }

    private void NextItemClicked(PurchaseObject obj)
    {
        // The page count is the number of active PurchaseObjects, counted again on each click.
        var count = PurchaseObject.GetAll().Count();
        if (_currentIndex < count - 1)
        {
            _currentIndex++;
        }

        // The tween runs even when the index did not change, so it also centres the current page
        // again. ignoretimescale keeps scrolling at real speed when the game's time scale is
        // slowed.
        iTween.MoveTo(_purchaseList, iTween.Hash("x", _purchaseStartPosition.x + _currentIndex*_purchaseStep, "time", 0.5f, "isLocal", true,
                                                 "ignoretimescale", true));
    }

    private void PrevItemClicked(PurchaseObject obj)
    {
        if (_currentIndex > 0)
        {
            _currentIndex--;
        }

        iTween.MoveTo(_purchaseList, iTween.Hash("x", _purchaseStartPosition.x + _currentIndex*_purchaseStep, "time", 0.5f, "isLocal", true,
                                                 "ignoretimescale", true));
    }

    private void Update()
    {
        // Escape acts as the back button, but only while the store is the current scene.
        if (Input.GetKey(KeyCode.Escape))
        {
            if (Director.CurrentScene == Director.Scene.Store)
            {
                BackClicked(null);
            }
        }
    }

    private void OnEnable()
    {
        _purchaseList.GetComponent<UITable>().Reposition();
        StartCoroutine(Init());
        StartCoroutine(Subscribe());
        // Shows the saved total at once, before the delayed subscription to Store.GoldCountChanged
        // is in place.
        GoldCountChanged(Storage.GetGold());
        var anims = _purchaseList.GetComponentsInChildren<Animation>();
        foreach (var anim in anims)
        {
            // Dividing by the time scale keeps the icon rotation at its normal real-time pace; at
            // time scale 0.5 the speed becomes 2.
            anim["StoreIconRotation"].speed = 1f/Time.timeScale;
        }
    }

    private IEnumerator Init()
    {
        // WaitForSeconds uses scaled time, so multiplying by the time scale makes the wait about
        // 0.1 real seconds.
        yield return new WaitForSeconds(0.1f*Time.timeScale);
        // Moves the strip so that child 0 sits at the strip parent's origin. The step and start
        // position are then read from the layout, which needs at least two children.
        _purchaseList.transform.localPosition = new Vector3(-_purchaseList.transform.GetChild(0).localPosition.x, _purchaseList.transform.localPosition.y,
                                                            _purchaseList.transform.localPosition.z);
        _currentIndex = 0;
        _purchaseStep = _purchaseList.transform.GetChild(0).localPosition.x - _purchaseList.transform.GetChild(1).localPosition.x;
        _purchaseStartPosition = _purchaseList.transform.localPosition;
        for (int i = 1; i < _purchaseList.transform.childCount; i++)
        {
            var child = _purchaseList.transform.GetChild(i);
            // Places every later page at an exact multiple of the step. With child 0 at 0 and
            // child 1 at -400, child 2 goes to -800, and scrolling to index 2 moves the strip to
            // +800 so that this page lands at the origin.
            child.localPosition = new Vector3(-_purchaseStartPosition.x - _purchaseStep*i, child.localPosition.y, child.localPosition.z);
        }
    	yield return false;
    }

    private void BackClicked(GameObject go)
    {
        // Leaving is blocked while a gold-pack purchase is pending.
        if (Store.Purchasing)
        {
            return;
        }
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
        // An open message box is resolved before leaving. A YesNo box counts as cancelled and any
        // other box as confirmed, so the handlers attached to it run and detach themselves.
        if (MessageBox.IsActive)
        {
            if (MessageBox.Style == MessageBox.Styles.YesNo)
            {
                MessageBox.Instance.OnCanceled();
            }
            else
            {
                MessageBox.Instance.OnOk();
            }
            MessageBox.Hide();
        }

        Fade.Instance.active = false;
        // The overlays are switched off and the handlers removed before the menu scene loads.
        Wait.Instance.active = false;
        UnSubscribe();
        LoadingScene.Load(Director.Scene.Menu);
    }

    private void PurchaseOnBuyClicked(PurchaseObject purchaseObject)
    {
        print("PurchaseOnBuyClicked");
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);

        // The Refresh at the end runs for every result, so the page shows a new level or count at
        // once; gold packs only change gold later, through Store's callbacks.
        switch (Store.Buy(purchaseObject.Info))
        {
            case Store.BuyResult.UnknownError:
                Debug.LogError("Unknown Error While Store.Buy()");
                Debug.Break();
                break;
            case Store.BuyResult.Success:
                print("Success");
                if (purchaseObject.Info.IsReal)
                {
                    // Real-money items are logged by Id, and gold-paid upgrades by display name.
                    Flurry.LogEventWithParameters("GoldBought", new System.Collections.Generic.Dictionary<string, string>
                                                                    {
                                                                        {"Id", purchaseObject.Info.Id}
                                                                    });
                }
                else
                {
                    Flurry.LogEventWithParameters("BonusUpgrade", new System.Collections.Generic.Dictionary<string, string>
                                                                      {
                                                                          {"Type", purchaseObject.Info.Name}
                                                                      });
                }
                break;
            case Store.BuyResult.NotEnoughMoney:
                // Drag handlers are removed while the message box is open, so swiping does not
                // move the pages behind it; MessageBoxOk or GetGoldCanceled adds them back.
                FingerGestures.OnDragMove -= FingerGesturesOnOnDragMove;
                FingerGestures.OnDragBegin -= FingerGesturesOnOnDragBegin;
                FingerGestures.OnDragEnd -= FingerGesturesOnOnDragEnd;

                // On Android the player is offered the first gold pack; elsewhere only a notice is
                // shown.
                if (Application.platform == RuntimePlatform.Android)
                {
                    MessageBox.Show( string.Format("You haven't got enough money. Do you want to {0} for ${1}?", BonusInfo.Gold1.Description,
                                               BonusInfo.Gold1.Price), MessageBox.Styles.YesNo);
                    // These are detached again by GetGoldCanceled, which GetGoldConfirmed also
                    // calls.
                    MessageBox.Instance.Confirmed += GetGoldConfirmed;
                    MessageBox.Instance.Canceled += GetGoldCanceled;
                }
                else
                {
                    MessageBox.Show( "Earn more gold in the game", MessageBox.Styles.Default);
                    MessageBox.Instance.Ok += MessageBoxOk;
                }
                break;
            case Store.BuyResult.InAppPurchasesDisabled:
                FingerGestures.OnDragMove -= FingerGesturesOnOnDragMove;
                FingerGestures.OnDragBegin -= FingerGesturesOnOnDragBegin;
                FingerGestures.OnDragEnd -= FingerGesturesOnOnDragEnd;

                MessageBox.Show("Please enable in-app purchases in this device", MessageBox.Styles.Default);
                MessageBox.Instance.Ok += MessageBoxOk;
                break;
        }

        purchaseObject.Refresh();
    }

    private void MessageBoxOk()
    {
        // Detaches itself first, so a later message box does not call it again.
        MessageBox.Instance.Ok -= MessageBoxOk;
        FingerGestures.OnDragMove += FingerGesturesOnOnDragMove;
        FingerGestures.OnDragBegin += FingerGesturesOnOnDragBegin;
        FingerGestures.OnDragEnd += FingerGesturesOnOnDragEnd;
    }

    private void GetGoldCanceled()
    {
        print("GetGoldCanceled");

        MessageBox.Instance.Confirmed -= GetGoldConfirmed;
        MessageBox.Instance.Canceled -= GetGoldCanceled;

        FingerGestures.OnDragMove += FingerGesturesOnOnDragMove;
        FingerGestures.OnDragBegin += FingerGesturesOnOnDragBegin;
        FingerGestures.OnDragEnd += FingerGesturesOnOnDragEnd;
    }

    private void GetGoldConfirmed()
    {
        // Detaches the YesNo handlers and restores dragging, then buys the page whose Id matches
        // the first gold pack, which takes the Unibill path of Store.Buy. That page must be
        // active, or First throws.
        GetGoldCanceled();
        PurchaseOnBuyClicked(PurchaseObject.GetAll().First(p => p.Id == BonusInfo.Gold1.Id));
    }

    private void FingerGesturesOnOnDragBegin(Vector2 fingerpos, Vector2 startpos)
    {
        // Stops any running scroll tween and snaps the strip to the current page, so the drag
        // starts from a known position.
        iTween.Stop(_purchaseList.gameObject);
        var purchasesTranform = _purchaseList.transform.localPosition;
        purchasesTranform.x = _purchaseStartPosition.x + _currentIndex*_purchaseStep;
        _purchaseList.transform.localPosition = purchasesTranform;
        _dragStartPos = fingerpos;
    }

    private void FingerGesturesOnOnDragMove(Vector2 fingerPos, Vector2 delta)
    {
        // Shifts the strip by the finger's horizontal pixel delta by converting its world position
        // to screen space and back, so it follows the finger whatever the camera's scale.
        var screen = Camera.WorldToScreenPoint(_purchaseList.transform.position);
        screen += new Vector3(delta.x, 0f, 0f);
        var world = Camera.ScreenToWorldPoint(screen);
        _purchaseList.transform.position = world;
    }

    private void FingerGesturesOnOnDragEnd(Vector2 fingerPos)
    {
        // A drag to the right beyond the threshold shows the previous page and a drag to the left
        // shows the next. Either way, the strip then tweens to the page at _currentIndex.
        if ((fingerPos - _dragStartPos).x > _swipeThreshold)
        {
            if (_currentIndex > 0)
            {
                _currentIndex--;
            }
        }
        else if ((fingerPos - _dragStartPos).x < -_swipeThreshold)
        {
            if (_currentIndex < PurchaseObject.GetAll().Count() - 1)
            {
                _currentIndex++;
            }
        }

        iTween.MoveTo(_purchaseList, iTween.Hash("x", _purchaseStartPosition.x + _currentIndex*_purchaseStep, "time", 0.5f, "isLocal", true,
                                                 "ignoretimescale", true));
    }

    private void GoldCountChanged(int newVlaue)
    {
        _goldLabel.GetComponent<UILabel>().text = newVlaue.ToString();
        _goldCounter.GetComponent<UITable>().Reposition();
    }

    private void OnDestroy()
    {
        UnSubscribe();
    }

    private IEnumerator Subscribe()
    {
        // Subscriptions wait for the end of the frame, and the pages are refreshed before
        // OnDragEnd is added.
        yield return new WaitForEndOfFrame();
        FingerGestures.OnDragMove += FingerGesturesOnOnDragMove;
        FingerGestures.OnDragBegin += FingerGesturesOnOnDragBegin;
        Store.GoldCountChanged += GoldCountChanged;

        var purchases = PurchaseObject.GetAll();
        foreach (var purchase in purchases)
        {
            purchase.Refresh();
        }

        FingerGestures.OnDragEnd += FingerGesturesOnOnDragEnd;
    }

    private void UnSubscribe()
    {
        // Removing a handler that was never added has no effect, so this can run from both
        // BackClicked and OnDestroy.
        Store.GoldCountChanged -= GoldCountChanged;
        FingerGestures.OnDragMove -= FingerGesturesOnOnDragMove;
        FingerGestures.OnDragBegin -= FingerGesturesOnOnDragBegin;
        FingerGestures.OnDragEnd -= FingerGesturesOnOnDragEnd;
    }
}
