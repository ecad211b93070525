/*
 * Binds one store page to a bonus entry. Awake finds the entry whose Id matches the inspector Id
 * and wires the buy and arrow buttons to events. Refresh copies the entry's name, description,
 * price and level or count into child labels and sprites. Most properties read and write UI label
 * text directly, so the scene hierarchy holds the state. Index and TotalPageCount come from the
 * page's position among its siblings, which StoreUI lays out and scrolls.
 */
using System.Linq;
using System;
using UnityEngine;

public class PurchaseObject : MonoBehaviour
{
    public string Id;   
    private GameObject _arrowLeft;
    private GameObject _arrowRight;
    private GameObject _buyButton;
    private int _level;

    /// <summary>
    /// Set once in Awake from BonusInfo.Bonuses; Refresh reads the level or count from it.
    /// </summary>
    public BonusInfo.BonusInfoBase Info { get; private set; }

    /// <summary>
    /// Each event is raised with this page as its argument; StoreUI subscribes to all three.
    /// </summary>
    public event Action<PurchaseObject> PrevClicked;
    public event Action<PurchaseObject> NextClicked;
    public event Action<PurchaseObject> BuyClicked;

    public string Title
    {
        get { return transform.FindChildRecursively("Title").GetComponent<UILabel>().text; }
        private set { transform.FindChildRecursively("Title").GetComponent<UILabel>().text = value; }
    }

    public int Level
    {
        get { return _level; }
        private set
        {
            // Accepts 0 to 5 gems; the loop below also needs at least five UISprite components
            // under Indicator.
            if (value < 0 || value > 5)
            {
                throw new ArgumentOutOfRangeException("Level");
            }
            var indicator = transform.FindChildRecursively("Indicator");
            // Reversing makes the loop fill gems from the end of hierarchy order. For value 2, the
            // last two sprites in hierarchy order become picked gems scaled to 1.3, and the rest
            // are empty at scale 1.
            var icons = indicator.transform.GetComponentsInChildren<UISprite>().Reverse().ToArray();
            for (int i = 0; i < 5; i++)
            {
                icons[i].spriteName = (i < value ? "PickedGem" : "EmptyGem");
                icons[i].transform.localScale = i < value ? Vector3.one * 1.3f : Vector3.one;
            }
            _level = value;
        }
    }

    public float Price
    {
        // Parses the label text back, so it depends on the label still holding the number the
        // setter wrote.
        get { return float.Parse(transform.FindChildRecursively("Price").GetComponent<UILabel>().text); }
        private set
        {
            transform.FindChildRecursively("Price").GetComponent<UILabel>().text = value.ToString();
            // The price label's width changes with its text, so the surrounding table is laid out
            // again.
            transform.FindChildRecursively("PriceTable").GetComponent<UITable>().Reposition();
        }
    }

    public string Description
    {
        get { return transform.FindChildRecursively("Description").GetComponent<UILabel>().text; }
        private set { transform.FindChildRecursively("Description").GetComponent<UILabel>().text = value; }
    }

    public int Count
    {
        get { return int.Parse(transform.FindChildRecursively("Count").GetComponent<UILabel>().text); }
        private set { transform.FindChildRecursively("Count").GetComponent<UILabel>().text = value.ToString(); }
    }

    public int Index
    {
        get
        {
            // Assumes evenly spaced siblings. With child 0 at x 0 and child 1 at x -400, the step
            // is 400, and a page at x -800 gives abs(800 / 400) = 2.
            var diff = transform.parent.transform.GetChild(0).localPosition.x - transform.parent.transform.GetChild(1).localPosition.x;
            var curDiff = transform.parent.transform.GetChild(0).localPosition.x - transform.localPosition.x;
            var val = Mathf.RoundToInt(Mathf.Abs(curDiff/diff));

            return val;
        }
    }

    public int TotalPageCount
    {
        get { return transform.parent.transform.GetChildCount(); }
    }

    private void Awake()
    {
        _buyButton = transform.FindChildRecursively("BuyButton").gameObject;
        _arrowLeft = transform.FindChildRecursively("ArrowLeft").gameObject;
        _arrowRight = transform.FindChildRecursively("ArrowRight").gameObject;
        // Id must be set before Awake runs; First throws if no bonus has that Id.
        Info = BonusInfo.Bonuses.First(p => p.Id == Id);

        UIEventListener.Get(_buyButton).onClick += go => DoBuyClicked();
        UIEventListener.Get(_arrowLeft).onClick += go => OnPrevClicked();
        UIEventListener.Get(_arrowRight).onClick += go => OnNextClicked();

        Refresh();
    }

    public void OnPrevClicked()
    {
        if (PrevClicked != null)
        {
            PrevClicked(this);
        }
    }

    public void OnNextClicked()
    {
        if (NextClicked != null)
        {
            NextClicked(this);
        }
    }

    private void DoBuyClicked()
    {
        if (BuyClicked != null)
        {
            BuyClicked(this);
        }
    }

    public static System.Collections.Generic.IEnumerable<PurchaseObject> GetAll()
    {
        // FindObjectsOfType returns only active instances, in no set order; StoreUI uses the count
        // of this result as its page count.
        return (FindObjectsOfType(typeof(PurchaseObject))).Cast<PurchaseObject>();
    }

    public void Refresh()
    {
        Title = Info.Name;
        Description = Info.Description;
        Price = Info.Price;
        // The arrows are hidden on the first and last pages by disabling their sprites.
        _arrowLeft.GetComponent<UISprite>().enabled = Index != 0;
        _arrowRight.GetComponent<UISprite>().enabled = Index != TotalPageCount - 1;

        var levelBonus = Info as BonusInfo.LevelBonus;

        if (levelBonus != null)
        {
            Level = ((BonusInfo.LevelBonus) Info).Level;
            
            // At level 5 the price table and buy button are switched off, and nothing in Refresh
            // switches them back on.
            if (Level == 5)
            {
                transform.FindChildRecursively("PriceTable").gameObject.SetActiveRecursively(false);
                _buyButton.SetActiveRecursively(false);
            }
        }

        var counterbonus = Info as BonusInfo.CounterBonus;

        if (counterbonus != null)
        {
            Count = ((BonusInfo.CounterBonus) Info).Count;

        }
    }
}
