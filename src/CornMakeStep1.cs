/*
 * Runs the first corn step, in which the player picks one of eight maize varieties. Begin loops a
 * slide sound, and AddMaize spawns items 8 down to 1, each sliding in once its sprite has loaded.
 * After the last item the sound stops and all items move into the grid with their buttons enabled.
 * A choice stores the item's number in CornMakeModel.MaizeChoose, marks that item and shows Next,
 * which reports the step finished.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CornMakeStep1 : BaseStep
{
    [SerializeField] private DynamicAsset maizeChooseItem;
    [SerializeField] private RectTransform grid;
    [SerializeField] private Button _nextButton;


    private List<DynamicAsset> foodList = new List<DynamicAsset>();
    private bool isChoosed;

    public override void Init()
    {
        base.Init();
        _nextButton.onClick.AddListener(nextButtonClickHandler);
    }

    public override void Begin()
    {
        base.Begin();
        ShowMaize();
    }

    /// <summary>
    /// Counts items down from 8. ShowMaize resets it before each run.
    /// </summary>
    private int index = 8;

    public void ShowMaize()
    {
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_SlideTheSight,1,true,false,true);
        index = 8;
        AddMaize();
    }

    private void AddMaize()
    {
        if (index > 0)
        {
            var foodItem = Utils.AddChild<DynamicAsset>(maizeChooseItem.gameObject, transform);
            (foodItem.transform.GetComponent<Button>()).enabled = false;
            foodItem.transform.localPosition = new Vector3(-800, -62, 0);
            foodItem.url = CornMakeModel.ChooseMaizeUrl + index + ".png";
            foodItem.transform.Find("lockedObj").GetComponent<LockedObj>().isLocked(index) ;
            // The name is the number that a later pick parses into MaizeChoose.
            foodItem.name=index.ToString();
            AllMove();
            foodList.Add(foodItem);
            foodItem.transform.SetSiblingIndex(1);
            // Item 8's finished tween spawns the next item. Each later item schedules the next one
            // 0.25 s after its own sprite loads.
            foodItem.onInited.AddListener(() =>
            {
                    foodItem.onInited.RemoveAllListeners();
                    foodItem.transform.DOLocalMove(new Vector3(-82, -62, 0), 0.3f).OnComplete(() => {
                        if (index == 8)
                        {
                            index--;
                            AddMaize();
                        }
                    });

                    if (index != 8)
                    {
                        SetTimeout.add(0.25f, () => {
                            index--;
                            if (index > 0)
                            {
                                AddMaize();
                            }
                            else
                            {
                                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SlideTheSight);
                                SetTimeout.add(0.45f, () => {
                                    // Walking backwards reparents item 1 first, so the grid's
                                    // children end up ordered 1 to 8.
                                    for (int i = foodList.Count - 1; i >= 0; i--)
                                    {
                                        foodList[i].GetComponent<RectTransform>().SetParent(grid.transform);
                                        (foodList[i].transform.GetComponent<Button>()).enabled = true;
                                    }
                                }, true);
                            }
                        }, true);
                    }
            }); foodItem.LoadSprite();
        }
    }

    private void AllMove()
    {
        for (int i = 0; i < foodList.Count; i++)
        {
            // Spaces the items 580 units apart. With two items present, item 8 goes to 1078 and
            // item 7 to 498, and the new one lands at -82.
            Vector3 currentPos = new Vector3(-82 + (foodList.Count - i) * 580, -62, 0);
            foodList[i].transform.DOLocalMove(currentPos, 0.5f);
        }
    }

    /// <summary>
    /// isChoosed drops further picks during the 0.3 s delay. Afterwards the picked item's first
    /// child is shown and every other item's first child is hidden.
    /// </summary>
    public void itemChooseButtonClickHandler(GameObject obj)
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        if (isChoosed) { return; }
        isChoosed = true;
        SetTimeout.add(0.3f, () => {
            _nextButton.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(),1,0,true);
            isChoosed = false;
            Singleton<CornMakeModel>.Instance.MaizeChoose = int.Parse(obj.name);
            for (int i = 0; i < foodList.Count; i++)
            {
                if (foodList[i].gameObject == obj) {
                    obj.transform.GetChild(0).gameObject.SetActive(true);
               
                }
                else
                {
                    foodList[i].transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        },true);
    }

    /// <summary>
    /// Disables the button at once, then 0.5 s later hides it and sends GameFinishStep with this
    /// step's number for CornMakeView.
    /// </summary>
    private void nextButtonClickHandler()
    {
        _nextButton.enabled = false;
       
        SetTimeout.add(0.5f, () => {
            _nextButton.gameObject.SetActive(false);
            Messenger.DispatchEvent("GameFinishStep",StepNumber);
        });
    }
}
