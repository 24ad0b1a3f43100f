/*
 * Controls one character's head. It switches between the default head parts and a RawImage photo,
 * loads the saved photo from mPaths[index], sets the Armature animation, and reparents held food
 * or a light object onto fixed anchors. NaFood plays animation 3, and 0.2s later places the food
 * by character name and game type, then plays animation 4.
 */
using UnityEngine;
using DG.Tweening;
using Bones2D;
using UnityEngine.UI;
using System.Collections.Generic;

public class CharecterHead : MonoBehaviour
{
    [SerializeField]
    private RawImage head;
    [SerializeField]
    private Transform foodParent;
    [SerializeField]
    private RectTransform photoParent;
    [SerializeField]
    private List<GameObject> headList = new List<GameObject>();
    [SerializeField]
    private bool showDefault = true;
    /// <summary>
    /// Must be set to a valid mPaths index before ShowPhoto is called. The default -1 is out of
    /// range.
    /// </summary>
    [SerializeField]
    private int index = -1;

    private void Start()
    {
        ShowHead(showDefault);
    }

    public void ShowHead(bool _showDefault = true)
    {
        showDefault = _showDefault;
        head.gameObject.SetActive(!showDefault);
        for (int i = 0; i < headList.Count; i++)
        {
            // "jia" and "milkshake" are hidden in both modes. Other parts show only in default
            // mode, while the photo shows only when default is off.
            if (headList[i].name == "jia" || headList[i].name == "milkshake")
            {
                headList[i].SetActive(false);
            }
            else
            {
                headList[i].SetActive(showDefault);
            }
        }
    }

    public void ShowPhoto()
    {
        var m_FilePath = Singleton<GameModel>.Instance.mPaths[index];
        // An empty saved path falls back to the default head.
        if (!string.IsNullOrEmpty(m_FilePath))
        {
            ShowHead(false);
            var tex = Singleton<GameModel>.Instance.LoadTexture(m_FilePath);
            head.material.SetTexture(head.name, tex);
            head.texture = tex;
        }
        else
        {
            ShowHead(true);
        }

    }

    public void ChangeAnimation(int index)
    {
        GetComponent<Armature>().animIndex = index;
    }

    public void NaFood(RectTransform food)
    {
        ChangeAnimation(3);
        SetTimeout.add(0.2f, delegate ()
        {
            food.SetParent(foodParent);
            // The food is shrunk to 0.005 because the anchor's local scale is far larger than the
            // UI object's.
            food.transform.localScale = new Vector3(0.005f, 0.005f, 0.005f);

            // Characters whose name contains "boy" hold the food at a slightly different angle.
            if (name.Contains("boy"))
            {
                food.transform.localEulerAngles = new Vector3(0f, 0f, -184.48f);
            }
            else
            {
                food.transform.localEulerAngles = new Vector3(0f, 0f, -177.48f);
            }

            if (Singleton<GameModel>.Instance.Game == GameType.None || Singleton<GameModel>.Instance.Game == GameType.Taco)
            {
                food.transform.localPosition = new Vector3(1.04f, -0.27f, 0);
            }
            else if (Singleton<GameModel>.Instance.Game == GameType.Rice)
            {
                food.transform.localPosition = new Vector3(0.8f, -0.28f, 0);
            }
            else if (Singleton<GameModel>.Instance.Game == GameType.Cookie)
            {
                food.transform.localPosition = new Vector3(0.64f, -0.21f, 0);
            }
            else if (Singleton<GameModel>.Instance.Game == GameType.Cake)
            {
                // Any other game type keeps the food's local position from the reparent.
                food.transform.localPosition = new Vector3(0.52f, -1.25f, 0);
            }
            
            ChangeAnimation(4);
        }, true);
    }

    /// <summary>
    /// Puts the light object under the photo anchor at a fixed offset.
    /// </summary>
    public void SetPhoto(RectTransform light)
    {
        light.SetParent(photoParent);
        light.transform.localPosition = new Vector3(-24.6f, 57.2f, 0);
    }
}
