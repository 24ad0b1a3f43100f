using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the DecWidget list: an icon, a choose mark, and a lock overlay. The object is
/// named by its index, which the steps parse back from name.
/// </summary>
public class DecFoodItem : MonoBehaviour
{
    [SerializeField]
    private DynamicAsset _icon;
    [SerializeField]
    private GameObject _chooseMark;
    /// <summary>
    /// A child overlay; LockedObj shows it only while the item is locked.
    /// </summary>
    [SerializeField]
    private LockedObj _locked;

    private CallBack<DecFoodItem> _clickCall;
    private bool _isChoose;

    /// <summary>
    /// Shows or hides the choose mark. CakeMakeStep10 clears it on reset even after the widget
    /// has gone, so a destroyed mark is skipped.
    /// </summary>
    public bool isChoose
    {
        get { return _isChoose; }
        set
        {
            _isChoose = value;
            if (_chooseMark != null)
            {
                _chooseMark.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Names the item by index, locks it with LockModel.LockedID as the caller set it, and loads
    /// the icon; onLoaded runs once, when the icon is in.
    /// </summary>
    public void InitData(string iconUrl, int index, CallBack<DecFoodItem> clickCall, CallBack onLoaded = null)
    {
        name = index.ToString();
        _clickCall = clickCall;
        isChoose = false;
        _locked.isLocked(index);
        GetComponent<Button>().onClick.AddListener(clickHandler);
        _icon.onInited.AddListener(() =>
        {
            _icon.onInited.RemoveAllListeners();
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
        _icon.url = iconUrl;
        _icon.LoadSprite();
    }

    /// <summary>
    /// A locked item (its overlay showing) is not picked.
    /// </summary>
    private void clickHandler()
    {
        if (_locked.gameObject.activeSelf)
        {
            return;
        }
        if (_clickCall != null)
        {
            _clickCall(this);
        }
    }
}
