/*
 * Runs the fourth taco-making screen, where the player drags one meat and then one vegetable from
 * a row of ten choices onto the taco chosen by GameModel.Instance.TacoType. Init resets the drag
 * state and parks the plate off screen. Begin slides the plate in and starts showMeatAnimation,
 * which spawns the ten TacoAddFood items one after another and then hands them to the grid for
 * dragging. Drops arrive through the "UguiDragTrigger" message in dragIsInTrigger, which copies
 * the dropped item onto the plate. The next button moves currentStep from meat to vegetables, then
 * sends the finish message.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 制作taco 第四步
/// </summary>
public class TacoMakeStep4 : BaseStep
{
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private TacoAddFood _materialsItem;
    [SerializeField]
    private RectTransform grid;
    [SerializeField]
    private Image _imageDrag;
    [SerializeField]
    private RectTransform _plate;
    [SerializeField]
    private RectTransform _plateTaco1Parent;
    [SerializeField]
    private RectTransform _platTaco1Food;
    [SerializeField]
    private DynamicAsset _plateTaco1Meat;
    [SerializeField]
    private DynamicAsset _plateTaco1Vegetables;
    [SerializeField]
    private RectTransform _plateTaco2Parent;
    [SerializeField]
    private RectTransform _plateTaco2Food;
    [SerializeField]
    private DynamicAsset _plateTaco2Meat;
    [SerializeField]
    private DynamicAsset _plateTaco2Vegetables;

    /// <summary>
    /// 0 while choosing meat and 1 while choosing vegetables. nextButtonClickHandler raises it
    /// once, and dragIsInTrigger uses it to pick the plate layer.
    /// </summary>
    private int currentStep = 0;//当前步数
    /// <summary>
    /// Last DragIndex accepted by dragIsInTrigger, where 0 means nothing has been accepted yet in
    /// this step. It is reset in Init and when the vegetable step begins.
    /// </summary>
    private int oldDragIndex = 0;
    /// <summary>
    /// Items spawned for the current step, in spawn order, named "10" down to "1". The list is
    /// cleared before the vegetable row is built.
    /// </summary>
    private List<TacoAddFood> foodList = new List<TacoAddFood>();//加入taco中的食物列表

    /// <summary>
    /// Stays false while a row is being spawned, so the next button ignores clicks until all ten
    /// items are in the grid.
    /// </summary>
    private bool enableClickNext = false;
    public override void Init()
    {
        base.Init();
        GameModel.Instance.DragIndex = 0;
        oldDragIndex = 0;
        // Starts the plate off screen to the left. beginAnimation tweens it to x 0 at the same y.
        _plate.transform.localPosition = new Vector3(-864f, -140f, 0);
        // Removing old listeners first keeps a repeated Init from attaching the handler twice.
        nextButton.onClick.RemoveAllListeners();
        nextButton.onClick.AddListener(nextButtonClickHandler);
        ShowNextButton(false);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Choose_your_favorite_meat);
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    private void ShowNextButton(bool status)
    {
        nextButton.gameObject.SetActive(status);
        nextButton.transform.localScale = Vector3.one;
    }

    private void beginAnimation()
    {
        _plate.gameObject.SetActive(true);
        // Only TacoType 1 and 2 switch the plate layers; any other value leaves both parents as
        // they were.
        if (GameModel.Instance.TacoType == 1)
        {
            _plateTaco1Parent.gameObject.SetActive(true);
            _plateTaco2Parent.gameObject.SetActive(false);
        }
        else if (GameModel.Instance.TacoType == 2)
        {
            _plateTaco1Parent.gameObject.SetActive(false);
            _plateTaco2Parent.gameObject.SetActive(true);
        }
        _plate.transform.DOLocalMove(new Vector3(0f, -140f, 0f), 1.0f).OnComplete(() =>
        {
            // Resets the shared countdown to ten items before the meat row starts.
            index = 10;
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_SlideTheSight);
            showMeatAnimation();
        });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The subscription is removed in OnDisable, so drops are only handled while the step is
        // enabled.
        Messenger.AddListener<bool>("UguiDragTrigger", dragIsInTrigger);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool>("UguiDragTrigger", dragIsInTrigger);
    }

    /// <summary>
    /// 当拖拽放下时，是否在触发区域
    /// </summary>
    /// <param name="status"></param>
    private void dragIsInTrigger(bool status)
    {
        // Drops outside the trigger area, where status is false, are ignored.
        if (status)
        {
            // A nonzero DragIndex that differs from the last accepted one counts as a new drop and
            // is recorded. If it repeats the last one, or is 0 after something was accepted, the
            // call is treated as a repeat and dropped. When both values are 0 the call falls
            // through, and GetDragingObj finds no item.
            if (GameModel.Instance.DragIndex != 0 && (GameModel.Instance.DragIndex != oldDragIndex))
            {
                this.oldDragIndex = GameModel.Instance.DragIndex;
                UnityEngine.Debug.Log("oldDragIndex = " + this.oldDragIndex);
            }
            else if (this.oldDragIndex != 0)
            {
                UnityEngine.Debug.Log("重复的调用");
                return;
            }

            // Every item stops dragging while the dropped one flies to the plate. The completion
            // callback turns dragging back on.
            SetDragStatus(false);
            if (currentStep == 0)//肉
            {
                TacoAddFood dragObj = GetDragingObj();
                if (dragObj != null)
                {
                    if (GameModel.Instance.TacoType == 1)
                    {
                        // Moves the item into the taco's food layer. The target offset differs for
                        // each taco type and ingredient.
                        dragObj.DragMoveToPosition(new Vector3(-30f, 59f, 0f), _platTaco1Food, () =>
                        {
                            // The path is built from DragIndex as read when the move finishes, so
                            // it names the image for the item's number. A later drop overwrites
                            // this same layer, so only one meat shows at a time.
                            _plateTaco1Meat.url = "CCATS1073/UI/taco/5-6/taco/meat/" + GameModel.Instance.DragIndex + ".png";
                            _plateTaco1Meat.autoLoad = true;
                            // Copies the dragged item's sprite at once, so the layer shows an
                            // image before autoLoad brings in the plate version.
                            _plateTaco1Meat.GetComponent<Image>().sprite = dragObj._materialsDrag.GetComponent<Image>().sprite;
                            _plateTaco1Meat.gameObject.SetActive(true);
                            ShowNextButton(true);
                            UnityEngine.Debug.Log("1加肉＝" + GameModel.Instance.DragIndex);
                            // Re-enables every item and then disables only this one, so an item
                            // placed earlier becomes draggable again.
                            SetDragStatus(true);
                            dragObj.dragEnableStatus(false);
                        });
                    }
                    else if (GameModel.Instance.TacoType == 2)
                    {
                        dragObj.DragMoveToPosition(new Vector3(10f, 0f, 0f), _plateTaco2Food, () =>
                        {
                            _plateTaco2Meat.url = "CCATS1073/UI/taco/5-6/taco2/meat/" + GameModel.Instance.DragIndex + ".png";
                            _plateTaco2Meat.autoLoad = true;
                            _plateTaco2Meat.GetComponent<Image>().sprite = dragObj._materialsDrag.GetComponent<Image>().sprite;
                            _plateTaco2Meat.gameObject.SetActive(true);
                            ShowNextButton(true);
                            UnityEngine.Debug.Log("2加肉＝" + GameModel.Instance.DragIndex);
                            SetDragStatus(true);
                            dragObj.dragEnableStatus(false);
                        });
                    }
                }
            }
            else if (currentStep == 1)//菜
            {
                // Follows the meat flow but targets the vegetable layers, with their own offsets
                // and image folders.
                TacoAddFood dragObj = GetDragingObj();
                if (dragObj != null)
                {
                    if (GameModel.Instance.TacoType == 1)
                    {
                        dragObj.DragMoveToPosition(new Vector3(-45f, 49f, 0f), _platTaco1Food, () =>
                        {
                            _plateTaco1Vegetables.url = "CCATS1073/UI/taco/5-6/taco/vegetables/" + GameModel.Instance.DragIndex + ".png";
                            _plateTaco1Vegetables.autoLoad = true;
                            _plateTaco1Vegetables.GetComponent<Image>().sprite = dragObj._materialsDrag.GetComponent<Image>().sprite;
                            _plateTaco1Vegetables.gameObject.SetActive(true);
                            ShowNextButton(true);
                            UnityEngine.Debug.Log("1加菜＝" + GameModel.Instance.DragIndex);
                            SetDragStatus(true);
                            dragObj.dragEnableStatus(false);
                        });
                    }
                    else if (GameModel.Instance.TacoType == 2)
                    {
                        dragObj.DragMoveToPosition(new Vector3(-40.88f, -1.57f, 0f), _plateTaco2Food, () =>
                        {
                            _plateTaco2Vegetables.url = "CCATS1073/UI/taco/5-6/taco2/vegetables/" + GameModel.Instance.DragIndex + ".png";
                            _plateTaco2Vegetables.autoLoad = true;
                            _plateTaco2Vegetables.GetComponent<Image>().sprite = dragObj._materialsDrag.GetComponent<Image>().sprite;
                            _plateTaco2Vegetables.gameObject.SetActive(true);
                            ShowNextButton(true);
                            UnityEngine.Debug.Log("2加菜＝" + GameModel.Instance.DragIndex);
                            SetDragStatus(true);
                            dragObj.dragEnableStatus(false);
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取当前拖拽的物品
    /// </summary>
    /// <returns></returns>
    private TacoAddFood GetDragingObj()
    {
        // Searches foodList by GameObject name against DragIndex and returns the first match. It
        // returns null when no name matches, for example when DragIndex is 0.
        TacoAddFood dragObj = null;
        for (int i = 0; i < foodList.Count; i++)
        {
            if (foodList[i].name == GameModel.Instance.DragIndex.ToString())
            {
                dragObj = foodList[i];
                UnityEngine.Debug.Log("拖拽的");
                break;
            }
        }
        return dragObj;
    }

    /// <summary>
    /// Toggles dragging on every item in foodList, including items already moved into the grid,
    /// because the list still holds them.
    /// </summary>
    private void SetDragStatus(bool status)
    {
        for (int i = 0; i < foodList.Count; i++)
        {
            foodList[i].dragEnableStatus(status);
        }
    }

    /// <summary>
    /// 肉添加动画
    /// </summary>
    private int index = 10;//肉数量
    /// <summary>
    /// Spawns one item per call while counting index down from 10 to 1. The first item waits for
    /// its own 0.6s move to finish before the next one spawns; later items chain on a 0.25s timer
    /// instead. After the last item, a further 0.45s timer moves all items into the grid and turns
    /// on dragging, the next button and raycasts on _imageDrag.
    /// </summary>
    private void showMeatAnimation()
    {
        // Clears any earlier drag so a stale DragIndex cannot match a newly spawned item.
        GameModel.Instance.DragIndex = 0;
        _imageDrag.raycastTarget = false;

        if (index > 0)
        {
            enableClickNext = false;
            TacoAddFood fruitObj = Utils.AddChild<TacoAddFood>(_materialsItem.gameObject, transform);
            // The name is the countdown value, which GetDragingObj compares with DragIndex.
            fruitObj.name = index.ToString();
            fruitObj.dragEnableStatus(false);
            // Shifts the items already in the list before the new one joins it.
            AllMove();
            foodList.Add(fruitObj);
            // Sibling index 1 puts the new item just after the first child, so it draws beneath
            // the other later siblings.
            fruitObj.transform.SetSiblingIndex(1);
            fruitObj.InitMeatDrag(index, () =>
            {
                fruitObj.transform.DOLocalMove(new Vector3(-281f, 266f, 0f), 0.6f).OnComplete(() =>
                {
                    if (index == 10)
                    {
                        index--;
                        showMeatAnimation();
                    }
                });
                // This is checked right after the tween starts. For the first item index is still
                // 10, so only the tween's OnComplete continues the chain.
                if (index != 10)
                    SetTimeout.add(0.25f, () =>
                    {
                        index--;
                        if (index > 0)
                        {
                            showMeatAnimation();
                        }
                        else
                        {
                            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SlideTheSight);
                            SetTimeout.add(0.45f, () =>
                            {
                                // Iterating in reverse while SetParent appends each item last
                                // leaves the grid with "1" first and "10" last.
                                for (int i = foodList.Count - 1; i >= 0; i--)
                                {
                                    foodList[i].GetComponent<RectTransform>().SetParent(grid.transform);
                                    foodList[i].dragEnableStatus(true);
                                }
                                enableClickNext = true;
                                _imageDrag.raycastTarget = true;
                            }, true);
                        }
                    }, true);
            });
        }
    }

    /// <summary>
    /// 菜动画
    /// </summary>
    private void showVegetablesAnimation()
    {
        // Repeats the showMeatAnimation sequence through InitVegetablesDrag and reuses the same
        // index countdown, which the next button resets to 10.
        GameModel.Instance.DragIndex = 0;
        _imageDrag.raycastTarget = false;

        if (index > 0)
        {
            enableClickNext = false;
            TacoAddFood fruitObj = Utils.AddChild<TacoAddFood>(_materialsItem.gameObject, transform);
            fruitObj.name = index.ToString();
            fruitObj.dragEnableStatus(false);
            AllMove();
            foodList.Add(fruitObj);
            fruitObj.transform.SetSiblingIndex(1);
            fruitObj.InitVegetablesDrag(index, () =>
            {
                fruitObj.transform.DOLocalMove(new Vector3(-281f, 266f, 0f), 0.6f).OnComplete(() =>
                {
                    if (index == 10)
                    {
                        index--;
                        showVegetablesAnimation();
                    }
                });
                if (index != 10)
                    SetTimeout.add(0.25f, () =>
                    {
                        index--;
                        if (index > 0)
                        {
                            showVegetablesAnimation();
                        }
                        else
                        {
                            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SlideTheSight);
                            SetTimeout.add(0.45f, () =>
                            {
                                for (int i = foodList.Count - 1; i >= 0; i--)
                                {
                                    foodList[i].GetComponent<RectTransform>().SetParent(grid.transform);
                                    foodList[i].dragEnableStatus(true);
                                }
                                enableClickNext = true;
                                _imageDrag.raycastTarget = true;
                            }, true);
                        }
                    }, true);
            });
        }
    }
    /// <summary>
    /// Places item i at x = -286 + (Count - i) * 220 with y 266, and is called before the new item
    /// is added. With two items listed, the older goes to 154 and the newer to -66, while the new
    /// item tweens to -281. Each arrival therefore pushes the row right by 220.
    /// </summary>
    private void AllMove()
    {
        for (int i = 0; i < foodList.Count; i++)
        {
            Vector3 position = new Vector3(-286 + ((foodList.Count - i) * 220), 266, 0);
            foodList[i].transform.DOLocalMove(position, 0.5f);
        }
    }

    private void nextButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        // The click sound plays even when the click is ignored.
        if (!enableClickNext) return;
        nextButton.enabled = false;
        // Broadcasts the current DragIndex before the grid is emptied.
        Messenger.DispatchEvent<int>("TacoMakeDisposeAssets", GameModel.Instance.DragIndex);
        SetTimeout.add(0.25f, () =>
        {
            // Empties the grid at 0.25s, before the step switch at 0.5s spawns new items.
            Utils.clearChild(grid);
        }, true);
        grid.transform.parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-384f, 141f, 0);
        SetTimeout.add(0.5f, () =>
        {
            nextButton.enabled = true;
            // Leaving the meat step resets the drag state, hides next until a vegetable is placed,
            // and restarts the countdown with an empty list.
            if (currentStep == 0)
            {
                GameModel.Instance.DragIndex = 0;
                oldDragIndex = 0;
                currentStep++;
                ShowNextButton(false);
                index = 10;
                foodList.Clear();
                AudioManager.Instance.PlayMusic(SoundConfig.Sound_SlideTheSight);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Add_veggies_to_taco);
                showVegetablesAnimation();
            }
            else if (currentStep == 1)
            {
                GameModel.Instance.DragIndex = 0;
                // With the listeners removed, any further clicks after finishing do nothing.
                nextButton.onClick.RemoveAllListeners();
                SendFinishMessage();
            }
        }, true);
    }
}
