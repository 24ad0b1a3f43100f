/*
 * Runs the launch sequence. In debug mode it wipes PlayerPrefs and calls resetAllUnlocked.
 * allUnlocked unlocks everything and sets IsAdRemovedByIAP. It then initialises LockModel and
 * starts the home music. After one second it registers a network check whose callback, whatever
 * code it gets, changes to the GameStart scene 5.7 s later.
 */
using UnityEngine;

public class GameStart : MonoBehaviour
{

    [SerializeField]
    GameObject _obj;
    [SerializeField]
    bool isDebug;
    [SerializeField]
    bool allUnlocked;

    // Use this for initialization
    void Start()
    {
        if (isDebug)
        {
            PlayerPrefs.DeleteAll();
            LockModel.Instance.resetAllUnlocked();
        }

        if (allUnlocked)
        {
            LockModel.Instance.setAllUnlocked(true);
            PluginManager.Instance.IsAdRemovedByIAP = true;
        }

        LockModel.Instance.Init();

        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Home, true, true);

        
        SceneManger.Instance.currentScene = "launch";
        SetTimeout.add(1, new CallBack(delegate ()
        {
            PluginManager.Instance.AddNetworkCheckCallBack(netCheck);
        }));
    }

    // Update is called once per frame
    void Update()
    {
    }
    void netCheck(string code)
    {

        SetTimeout.add(5.5f, new CallBack(delegate ()
        {
        SetTimeout.add(0.2f, new CallBack(delegate ()
        {

            SceneManger.Instance.ChangeScene("GameStart");
            

        }));
        }));

    }

    private void closeMask(AdType type)
    {
        SceneManger.Instance.SetMaskStatus(false);
        PluginManager.Instance.OnAdsWillRemoveHandler -= closeMask;

        // this != null uses Unity's overloaded equality, so _obj is not touched after this
        // component has been destroyed.
        if (this != null && _obj != null)
            _obj.gameObject.SetActive(false);
    }
}
