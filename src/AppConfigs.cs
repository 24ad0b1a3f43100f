/*
 * Holds string constants, the in-app purchase product IDs for two stores, and the message text
 * shown to the player. Each Iapid_* property asks getPlatformCode which store the build targets
 * and returns the matching ios_* or gp_* constant, so the store choice is made in one place.
 * getPlatformCode answers directly inside the Unity editor and otherwise queries the Android side.
 */
using UnityEngine;

 public class AppConfigs
{
    #region 全部/活动/权限
    public static string foodChooseFingerShow = "foodChooseFingerShow";
    #endregion

    /// <summary>
    /// The store a build targets; the Iapid_* getters branch on it to choose between the ios_* and
    /// gp_* product IDs.
    /// </summary>
    public enum PlatFormType
    {
        Unity_IOS,
        Unity_GOOGLEPLAY
    }


    #region iap product ID
    public static string ios_full_version = "com.fenlemex.mexicanfoodmaker.unlockall";
    public static string ios_all_food = "com.fenlemex.mexicanfoodmaker.food";
    public static string ios_all_decoration = "com.fenlemex.mexicanfoodmaker.decorations";
    public static string ios_no_ads = "com.fenlemex.mexicanfoodmaker.noads";


    public static string gp_full_version = "com.fenlemex.mexican_food_maker.unlockall";
    public static string gp_all_food = "com.fenlemex.mexican_food_maker.food";
    public static string gp_all_decoration = "com.fenlemex.mexican_food_maker.decorations";
    public static string gp_no_ads = "com.fenlemex.mexican_food_maker.noads";



    /// <summary>
    /// Resolves the all-food product ID for the current store, and any enum value other than the
    /// two named falls back to the iOS ID. The three getters below follow the same pattern, and
    /// each read calls getPlatformCode again.
    /// </summary>
    public static string Iapid_food
    {
        get
        {
            PlatFormType platform = getPlatformCode();
            if (platform == PlatFormType.Unity_IOS)
                return ios_all_food;
            else if (platform == PlatFormType.Unity_GOOGLEPLAY)
            {
                return gp_all_food;
            }
            else
                return ios_all_food;
        }
    }
    public static string Iapid_decoration
    {
        get
        {
            PlatFormType platform = getPlatformCode();
            if (platform == PlatFormType.Unity_IOS)
                return ios_all_decoration;
            else if (platform == PlatFormType.Unity_GOOGLEPLAY)
            {
                return gp_all_decoration;
            }
            else
                return ios_all_decoration;
        }
    }
    public static string Iapid_ads
    {
        get
        {
            PlatFormType platform = getPlatformCode();
            if (platform == PlatFormType.Unity_IOS)
                return ios_no_ads;
            else if (platform == PlatFormType.Unity_GOOGLEPLAY)
            {
                return gp_no_ads;
            }
            else
                return ios_no_ads;
        }
    }
    public static string Iapid_unlockall
    {
        get
        {
            PlatFormType platform = getPlatformCode();
            if (platform == PlatFormType.Unity_IOS)
                return ios_full_version;
            else if (platform == PlatFormType.Unity_GOOGLEPLAY)
            {
                return gp_full_version;
            }
            else
                return ios_full_version;
        }
    }

    /// <summary>
    /// In the Windows or macOS editor it returns Unity_GOOGLEPLAY without touching Android, so the
    /// editor resolves the gp_* IDs. On a device it reads the static int field platformCode from
    /// the object AndroidHelper returns and maps it through the switch. The local starts as
    /// Unity_GOOGLEPLAY, and both the case 32 branch and the default assign Unity_GOOGLEPLAY, so as
    /// written any code yields that value.
    /// </summary>
    public static PlatFormType getPlatformCode()
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return PlatFormType.Unity_GOOGLEPLAY;
        }
        int platformCode = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
        Debug.Log("platformCode---------->" + platformCode);
        PlatFormType code = PlatFormType.Unity_GOOGLEPLAY;
        switch (platformCode)
        {
            case 32:
                code = PlatFormType.Unity_GOOGLEPLAY;
                break;
            default:
                code = PlatFormType.Unity_GOOGLEPLAY;
                break;
        }
        return code;
    }
    #endregion

    #region tips
    /// <summary>
    /// The constants below are complete messages for the player. Net_NotAvailable is two literals
    /// concatenated at compile time, because both parts are constants.
    /// </summary>
    public const string Privacy_Url="https://www.fenlemex.example/privacy-policy/";
    public const string Video_NotAvailable= " Sorry! There is no video clip available.";
    public const string Net_NotAvailable= "Unlocking requires an internet connection yet it seems like you are not connected " +
        "to the internet. Please check your settings or try again later.";
    public const string Coins_NotEnough= "Sorry, you don't have enough coins!Keep playing to earn more coins.";
    public const string GoMap_tips = "Are you sure you want to return to the map?";
    public const string SkipLevel_tips = "You have not used all of the tools! Are you sure you want to skip current level? ";
    public const string UnlockDayByVideo = "You didn't finish the previous level.Do you want to watch the video to unlock this level?";
    #endregion
}
