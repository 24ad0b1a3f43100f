using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Loads the picture at url (a StreamingAssets path) into this object's Image. Loading finishes on
/// a later frame, and onInited is raised once the sprite is in place.
/// </summary>
public class DynamicAsset : MonoBehaviour
{
    /// <summary>
    /// Serialized backing field of url.
    /// </summary>
    public string _url;

    /// <summary>
    /// Loads the sprite each time the object is enabled.
    /// </summary>
    public bool autoLoad;

    /// <summary>
    /// Raised after a load has put its sprite on the Image.
    /// </summary>
    public UnityEvent onInited = new UnityEvent();

    private Texture2D _texture;
    private int _loadId;

    /// <summary>
    /// The picture's path under StreamingAssets, with its extension.
    /// </summary>
    public string url
    {
        get { return _url; }
        set { _url = value; }
    }

    void OnEnable()
    {
        if (autoLoad)
        {
            LoadSprite();
        }
    }

    /// <summary>
    /// Loads url into the Image's sprite, then raises onInited. Only the latest call takes
    /// effect when several loads overlap.
    /// </summary>
    public void LoadSprite()
    {
        if (string.IsNullOrEmpty(_url))
        {
            return;
        }
        int loadId = ++_loadId;
        ResManager.Instance.LoadTexture2DFromStreamingAsset(_url, (Texture2D texture) =>
        {
            if (this == null || loadId != _loadId)
            {
                return;
            }
            _texture = texture;
            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            onInited.Invoke();
        });
    }

    /// <summary>
    /// Takes the loaded sprite off the Image and cancels a load in progress; destroyTexture also
    /// frees the loaded texture.
    /// </summary>
    public void RemoveSprite(bool destroyTexture)
    {
        _loadId++;
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.sprite = null;
        }
        if (destroyTexture && _texture != null)
        {
            Destroy(_texture);
        }
        _texture = null;
    }
}
