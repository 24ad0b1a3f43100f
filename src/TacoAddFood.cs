/*
 * Manages one ingredient slot. It loads a menu image and a hidden draggable copy for a numbered
 * meat or vegetable, shows and lifts the copy while it is dragged, and parks it again when the
 * drag ends or after a tween carries it to a target. The copy's name holds the index, which links
 * it to the shared GameModel DragIndex and to the index sent with "TacoMakeDisposeAssets". Each
 * callback passed in runs at most once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 拖拽脚本
/// </summary>
public class TacoAddFood : MonoBehaviour
{

    [SerializeField]
    private DynamicAsset _materials;

    [SerializeField]
    public TacoFoodDrag _materialsDrag;

    [SerializeField]
    private LockedObj _lockedObj;

    /// <summary>
    /// One-shot callbacks, each cleared after it runs, so a later load or move does not call an old
    /// one.
    /// </summary>
    private CallBack loadCall;
    private CallBack call;

    private int ChooseIndex;
    void OnEnable()
    {

        _materialsDrag.StartDrag.AddListener(dragBegin);

        _materialsDrag.EndDrag.AddListener(dragEnd);

        Messenger.AddListener<int>("TacoMakeDisposeAssets", dragDisPoseAssets);
    }
    public void InitMeatDrag(int index,CallBack _loadCall = null)
    {
        loadCall = _loadCall;


        _lockedObj.isLocked(index);

        // The index picks the file; for example, index 3 loads .../5-6/meat/3.png.
        _materials.url = "CCATS1073/UI/taco/5-6/meat/" + index + ".png";

        _materials.onInited.AddListener(() => 
        {

            // Every onInited listener is cleared when the load finishes, so this handler runs once
            // per load.
            _materials.onInited.RemoveAllListeners();

            if (loadCall != null)
            {
                loadCall();
                loadCall = null;
            }
        });

        _materials.LoadSprite();
        // The index is stored as the object name, and DragMoveToPosition reads it back with
        // int.Parse.
        _materials.name = index.ToString();

        // TacoType 1 and 2 pick different image folders for the drag copy; any other value leaves
        // its url unchanged.
        if (Singleton<GameModel>.Instance.TacoType == 1)
        {
            _materialsDrag.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/5-6/taco/meat/" + index+".png";

        }
        else if (Singleton<GameModel>.Instance.TacoType == 2)
        {
            _materialsDrag.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/5-6/taco2/meat/" + index + ".png";
        }
        // The copy starts fully transparent, first among its siblings, and cannot be dragged until
        // dragEnableStatus turns it on.
        _materialsDrag.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        _materialsDrag.transform.SetAsFirstSibling();

        _materialsDrag.GetComponent<DynamicAsset>().LoadSprite();
        _materialsDrag.name = index.ToString();

        _materialsDrag.canDrag = false;
        _materialsDrag.GetComponent<Image>().raycastTarget = false;


    }

    public void InitVegetablesDrag(int index,CallBack _loadCall= null)
    {
        loadCall = _loadCall;
        _lockedObj.isLocked(index);

        // Same steps as InitMeatDrag, using the vegetables folders.
        _materials.url = "CCATS1073/UI/taco/5-6/vegetables/" + index+".png";


        _materials.onInited.AddListener(() =>
        {
            _materials.onInited.RemoveAllListeners();
            if (loadCall != null)
            {
                loadCall();
                loadCall = null;
            }
        });

        _materials.LoadSprite();
        _materials.name = index.ToString();
        if (Singleton<GameModel>.Instance.TacoType == 1)
        {
            _materialsDrag.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/5-6/taco/vegetables/" + index + ".png";

        }
        else if (Singleton<GameModel>.Instance.TacoType == 2)
        {
            _materialsDrag.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/5-6/taco2/vegetables/" + index + ".png";

        }
        _materialsDrag.GetComponent<Image>().color = new Color(1, 1, 1,0);
        _materialsDrag.transform.SetAsFirstSibling();

        _materialsDrag.GetComponent<DynamicAsset>().LoadSprite();
        _materialsDrag.name = index.ToString();

        _materialsDrag.canDrag = false;
        _materialsDrag.GetComponent<Image>().raycastTarget = false;

 
    }

    public void DragMoveToPosition(Vector3 position, RectTransform parent, CallBack _call = null)
    {
        call = _call;
        // Records which item was placed, so dragEnableStatus then keeps this slot disabled.
        Singleton<GameModel>.Instance.DragIndex = int.Parse(_materialsDrag.name);
        _materialsDrag.canDrag = false;
        _materialsDrag.GetComponent<Image>().raycastTarget = false;
        // Reparenting makes the 0.65 s tween move the copy in the target parent's local space.
        _materialsDrag.transform.SetParent(parent);   
        _materialsDrag.transform.DOLocalMove(position, 0.65f).OnComplete(()=> {

            // On arrival the copy is parked the same way dragEnd leaves it: transparent, back
            // under this slot, 206 by 138 at its fixed local position.
            _materialsDrag.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _materialsDrag.transform.SetParent(transform);
            _materialsDrag.transform.SetAsFirstSibling();

            _materialsDrag.GetComponent<RectTransform>().sizeDelta = new Vector2(206, 138);
            _materialsDrag.transform.localPosition = new Vector3(12.329f, 78.98f, 0);

            if (call != null) {
                call();
                call = null;
                Debug.Log("回调已经调用");

            }

            RemoveCanvas();
            _materialsDrag.GetComponent<Image>().raycastTarget = false;
        });

    }



    /// <summary>
    /// 修改可点击状模呀-右边判定组嘿时调用
    /// </summary>
    /// <param name="status"></param>
    public void dragEnableStatus(bool status)
    {
        // DragIndex 0 means nothing is placed, so status applies to every slot. Otherwise the slot
        // named after DragIndex stays off: with DragIndex 4, the slot named "4" is disabled and
        // the others take status.
        if (Singleton<GameModel>.Instance.DragIndex != 0)
        {
            if (_materialsDrag.name != Singleton<GameModel>.Instance.DragIndex.ToString())  //当不等于当前已经在操作的物体时可点击
            {
                _materialsDrag.canDrag = status;
                _materialsDrag.GetComponent<Image>().raycastTarget = status;

            }
            else
            {
                _materialsDrag.canDrag = false;
                _materialsDrag.GetComponent<Image>().raycastTarget = false;

            }
        }
        else
        {
            _materialsDrag.canDrag = status;
            _materialsDrag.GetComponent<Image>().raycastTarget = status;

        }
    }


    public void RemoveCanvas()
    {
        Canvas can = _materialsDrag.GetComponent<Canvas>();
        if (can != null)
        {
            // DestroyImmediate removes the Canvas within the same frame, so its sorting override
            // ends at once.
            GameObject.DestroyImmediate(can);
        }

    }

    private void dragDisPoseAssets(int _index)
    {
        Debug.LogWarning("手动调用资源销毁");

        //这边处理只保留存在的且不等于已经储存的iD
        if (_index != 0)
        {
            if (_materialsDrag.name != _index.ToString())
            {
                _materialsDrag.GetComponent<DynamicAsset>().RemoveSprite(true);
            }

        }


    }

    private void dragBegin()
    {
        // While dragged, the copy takes the sprite's native size and full opacity; dragEnd puts
        // back 206 by 138 and transparency.
        _materialsDrag.GetComponent<Image>().SetNativeSize();
        _materialsDrag.transform.SetAsLastSibling();
        _materialsDrag.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        _materialsDrag.gameObject.SetActive(true);

        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose());

        // A Canvas with overrideSorting and sortingOrder 2 draws the copy above other UI during
        // the drag; an existing one is reused rather than added twice.
        Canvas can = _materialsDrag.GetComponent<Canvas>();
        if (can == null)
        {
            can = _materialsDrag.gameObject.AddComponent<Canvas>();

        }
        can.overrideSorting = true;
        can.sortingOrder = 2;
    }

    private void dragEnd()
    {
        RemoveCanvas();
        _materialsDrag.transform.SetAsFirstSibling();
        // Ending a drag makes the copy draggable again and returns it to its parked place under
        // this slot.
        _materialsDrag.canDrag = true;
        _materialsDrag.GetComponent<Image>().raycastTarget = true;

        _materialsDrag.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        _materialsDrag.transform.SetParent(transform);
        _materialsDrag.transform.SetAsFirstSibling();

        _materialsDrag.GetComponent<RectTransform>().sizeDelta = new Vector2(206, 138);
        _materialsDrag.transform.localPosition = new Vector3(12.329f, 78.98f, 0);
    }


    /// <summary>
    /// 移除
    /// </summary>
    private void OnDisable()
    {
        // Listeners are removed on disable and added again in OnEnable, so a re-enabled slot hears
        // its drags again.
        _materialsDrag.StartDrag.RemoveListener(dragBegin);

        _materialsDrag.EndDrag.RemoveListener(dragEnd);
        Messenger.RemoveListener<int>("TacoMakeDisposeAssets", dragDisPoseAssets);
    }
}
