using UnityEngine;

/// <summary>
/// Picker list. The step opens it, sets clickCall and adds the items one by one with
/// InitClickData; each item is a clone of _itemTemplate under _content.
/// </summary>
public class DecWidget : BaseWidget
{
    [SerializeField]
    private DecFoodItem _itemTemplate;
    [SerializeField]
    private RectTransform _content;

    /// <summary>
    /// Called with the item the player picked.
    /// </summary>
    public CallBack<DecFoodItem> clickCall;

    private DecFoodItem _chooseItem;

    public override void Init()
    {
        base.Init();
        _itemTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds one item named index with the icon at iconUrl. Steps count the index down, so each new
    /// item goes first and the list reads from 1. onLoaded runs once the icon has loaded.
    /// </summary>
    public void InitClickData(string iconUrl, int index, CallBack onLoaded = null)
    {
        DecFoodItem item = Utils.AddChild<DecFoodItem>(_itemTemplate.gameObject, _content);
        item.transform.SetAsFirstSibling();
        item.InitData(iconUrl, index, itemClickHandler, onLoaded);
    }

    private void itemClickHandler(DecFoodItem item)
    {
        if (_chooseItem != null && _chooseItem != item)
        {
            _chooseItem.isChoose = false;
        }
        _chooseItem = item;
        item.isChoose = true;
        if (clickCall != null)
        {
            clickCall(item);
        }
    }

    /// <summary>
    /// The items belong to one opening: once the widget is hidden they are removed, so the next
    /// step that opens it starts from an empty list.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        _chooseItem = null;
        if (_content == null)
        {
            return;
        }
        for (int i = _content.childCount - 1; i >= 0; i--)
        {
            Transform child = _content.GetChild(i);
            if (child != _itemTemplate.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
