using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Head photo for the chosen customer (GameModel.NpcIndex). The shoot button takes the camera's
/// picture of _photoArea, saves it as a PNG, records the four photo paths under "photo_info"
/// (read back by GameModel.PathInit), sends "TakePhoto"(slot, texture) and closes.
/// </summary>
public class TakePhotoWidget : BaseWidget
{
    [SerializeField]
    private Button _shootButton;
    /// <summary>
    /// The frame on screen that the photo covers; its rect size is the photo size.
    /// </summary>
    [SerializeField]
    private RectTransform _photoArea;

    public override void Init()
    {
        base.Init();
        _shootButton.onClick.AddListener(shootButtonClickHandler);
    }

    public override void Open()
    {
        base.Open();
        _shootButton.enabled = true;
    }

    private void shootButtonClickHandler()
    {
        // Off until the next open, so one tap takes one photo.
        _shootButton.enabled = false;
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        int slot = Singleton<GameModel>.Instance.NpcIndex;
        Texture2D photo = capture();
        savePhoto(slot, photo);
        Messenger.DispatchEvent<int, Texture2D>(GameModel.TAKEPHTOT, slot, photo);
        Close();
    }

    /// <summary>
    /// Renders the camera into a screen-sized texture and reads back the part under _photoArea.
    /// </summary>
    private Texture2D capture()
    {
        Camera mainCamera = Camera.main;
        // The photo area's corners on screen (corners 0 and 2: bottom left and top right).
        Vector3[] corners = new Vector3[4];
        _photoArea.GetWorldCorners(corners);
        Vector3 min = mainCamera.WorldToScreenPoint(corners[0]);
        Vector3 max = mainCamera.WorldToScreenPoint(corners[2]);
        int width = (int)Mathf.Abs(max.x - min.x);
        int height = (int)Mathf.Abs(max.y - min.y);
        Vector3 center = (min + max) / 2;

        RenderTexture rt = RenderTexture.GetTemporary(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
        mainCamera.targetTexture = rt;
        mainCamera.Render();
        mainCamera.targetTexture = null;

        Texture2D photo = new Texture2D(width, height, TextureFormat.ARGB32, false);
        RenderTexture.active = rt;
        photo.ReadPixels(new Rect(center.x - width / 2f, center.y - height / 2f, width, height), 0, 0);
        photo.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);
        return photo;
    }

    /// <summary>
    /// Writes the PNG for slot and saves the four paths, comma-separated, keeping the other slots
    /// as they were saved.
    /// </summary>
    private void savePhoto(int slot, Texture2D photo)
    {
        string path = Path.Combine(Application.persistentDataPath, "photo_" + slot + ".png");
        File.WriteAllBytes(path, photo.EncodeToPNG());

        GameModel model = Singleton<GameModel>.Instance;
        model.PathInit();
        model.mPaths[slot] = path;
        PlayerPrefs.SetString(model.key, string.Join(",", model.mPaths));
        PlayerPrefs.Save();
    }
}
