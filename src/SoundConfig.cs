/*
 * Holds the asset paths for background music, sound effects and voice lines as strings. Each one
 * is built from SOUND_FOLDER, then a subfolder (BG Music, Sound or VO), then a file name, and is
 * passed to AudioManager calls such as PlayBgMusic and PlaySoundEffect. Four helpers at the end
 * each return one path picked at random from a fixed list, for places that want variety in their
 * spoken or sound feedback.
 */
using UnityEngine;
/// <summary>
/// All members are static, so no instance is needed; the path fields are public and not readonly,
/// so an assignment anywhere changes the path for every later caller.
/// </summary>
public class SoundConfig
{
    /// <summary>
    /// Because this is a const, the static initializers below can use it whatever their declaration
    /// order.
    /// </summary>
    public const string SOUND_FOLDER = "SOLTEVAN1073/";
    //bgMusic
    public static string BGMusic_Home = SOUND_FOLDER + "BG Music/West Side Spanish Flavor";
    /// <summary>
    /// This resolves to "SOLTEVAN1073/BG Music/Upbeat"; file names keep their spaces and case, so
    /// each string must match the asset name exactly.
    /// </summary>
    public static string BGMusic_Upbeat = SOUND_FOLDER + "BG Music/Upbeat";
    /// <summary>
    /// CakeMakeScene.Start passes this to PlayBgMusic; references must use the field name exactly
    /// as spelled here.
    /// </summary>
    public static string BGMusci_Claps = SOUND_FOLDER + "BG Music/Claps";
    //sound
    public static string  Sound_Bling = SOUND_FOLDER + "Sound/bling";
    public static string  Sound_BottleOpen = SOUND_FOLDER + "Sound/Bottle open";
    public static string  Sound_BreadFall = SOUND_FOLDER + "Sound/Bread fall";
    public static string  Sound_Burp = SOUND_FOLDER + "Sound/Burp";
    public static string  Sound_ButterSpray = SOUND_FOLDER + "Sound/Butter spray";
    public static string  Sound_Camera = SOUND_FOLDER + "Sound/Camera";
    /// <summary>
    /// This is a sound effect and is separate from the BGMusci_Claps track in the BG Music folder.
    /// </summary>
    public static string  Sound_Claps2 = SOUND_FOLDER + "Sound/Claps 2";
    /// <summary>
    /// CakeMakeView's home button plays this before it shows the start-over tip.
    /// </summary>
    public static string  Sound_ClickButton = SOUND_FOLDER + "Sound/Click button";
    public static string  Sound_ClockWindUp = SOUND_FOLDER + "Sound/Clock wind-up";
    public static string  Sound_CookieCutter = SOUND_FOLDER + "Sound/Cookie cutter";
    public static string  Sound_Ding = SOUND_FOLDER + "Sound/Ding";
    public static string  Sound_EggBreak = SOUND_FOLDER + "Sound/Egg break";
    public static string  Sound_FallDown = SOUND_FOLDER + "Sound/Fall down";
    public static string  Sound_Fire = SOUND_FOLDER + "Sound/Fire";
    public static string  Sound_FreezerRunning = SOUND_FOLDER + "Sound/Freezer running";
    public static string  Sound_FryingFood = SOUND_FOLDER + "Sound/Frying food";
    public static string  Sound_Hit = SOUND_FOLDER + "Sound/Hit";
    /// <summary>
    /// Kids Laughing 2 and 3 are also picked by tacoFoodChoose, even though they come from the
    /// Sound folder.
    /// </summary>
    public static string  Sound_KidsLaughing2 = SOUND_FOLDER + "Sound/Kids Laughing 2";
    /// <summary>
    /// This is not the same asset as VO_KidsLaughing3, which points into the VO folder.
    /// </summary>
    public static string  Sound_KidsLaughing3 = SOUND_FOLDER + "Sound/Kids Laughing 3";
    public static string  Sound_LightCandle = SOUND_FOLDER + "Sound/Light candle";
    public static string  Sound_LikeButton = SOUND_FOLDER + "Sound/Like button";
    public static string  Sound_LiquidHit = SOUND_FOLDER + "Sound/Liquid hit";
    public static string  Sound_LiquidMixing = SOUND_FOLDER + "Sound/Liquid mixing";
    /// <summary>
    /// These two file names use an underscore (Loading_2, Loading_3), unlike the spaced names
    /// around them.
    /// </summary>
    public static string  Sound_Loading2 = SOUND_FOLDER + "Sound/Loading_2";
    public static string  Sound_Loading3 = SOUND_FOLDER + "Sound/Loading_3";
    /// <summary>
    /// This is one of the entries that chooseLoading picks from.
    /// </summary>
    public static string  Sound_MagicEffect = SOUND_FOLDER + "Sound/Magic effect";
    public static string  Sound_MonsterEat = SOUND_FOLDER + "Sound/Monster eat";
    public static string  Sound_OpenAndCloseDoor = SOUND_FOLDER + "Sound/Open and close door";
    public static string  Sound_PlasticBag = SOUND_FOLDER + "Sound/Plastic bag";
    public static string  Sound_PopcornBoxOpen = SOUND_FOLDER + "Sound/Popcorn box open";
    public static string  Sound_PourCereal = SOUND_FOLDER + "Sound/Pour Cereal";
    public static string  Sound_PourCornKernal = SOUND_FOLDER + "Sound/Pour corn kernal";
    public static string  Sound_PourFlour = SOUND_FOLDER + "Sound/Pour flour";
    public static string  Sound_PouringJuice = SOUND_FOLDER + "Sound/Pouring juice";
    public static string  Sound_PouringSauce = SOUND_FOLDER + "Sound/Pouring sauce";
    public static string  Sound_RollingPinFall = SOUND_FOLDER + "Sound/Rolling pin fall";
    public static string  Sound_RollingPin = SOUND_FOLDER + "Sound/Rolling pin";
    public static string  Sound_Rubber = SOUND_FOLDER + "Sound/Rubber";
    public static string  Sound_Rubbing = SOUND_FOLDER + "Sound/Rubbing";
    public static string  Sound_SaltShaker = SOUND_FOLDER + "Sound/Salt shaker";
    public static string  Sound_SelectionBarMoveIn = SOUND_FOLDER + "Sound/Selection bar move in";
    public static string  Sound_ShakeBowl = SOUND_FOLDER + "Sound/Shake bowl";
    public static string  Sound_ShakeSprinkles = SOUND_FOLDER + "Sound/Shake sprinkles";
    public static string  Sound_ShopDoorBell = SOUND_FOLDER + "Sound/Shop door bell";
    public static string  Sound_SlideOpen = SOUND_FOLDER + "Sound/Slide open";
    public static string  Sound_SlideTheSight = SOUND_FOLDER + "Sound/Slide the sight";
    public static string  Sound_SmallExplosion = SOUND_FOLDER + "Sound/Small explosion";
    public static string  Sound_SmearCream = SOUND_FOLDER + "Sound/Smear cream";
    public static string  Sound_SodaCup = SOUND_FOLDER + "Sound/Soda cup";
    public static string  Sound_SpillCornKernal = SOUND_FOLDER + "Sound/Spill corn kernal";
    /// <summary>
    /// Spring 2 and Spring are separate assets, and the numbered one is declared first.
    /// </summary>
    public static string  Sound_Spring2 = SOUND_FOLDER + "Sound/Spring 2";
    public static string  Sound_Spring = SOUND_FOLDER + "Sound/Spring";
    public static string  Sound_SqueezeChocalateSyrup = SOUND_FOLDER + "Sound/Squeeze chocalate syrup";
    public static string  Sound_ToolsSlideInAndOut = SOUND_FOLDER + "Sound/Tools slide in and out";
    public static string  Sound_WaterDrop = SOUND_FOLDER + "Sound/Water drop";
    public static string  Sound_WindowPopUp = SOUND_FOLDER + "Sound/Window pop up";
    public static string  Sound_WaterBubbles = SOUND_FOLDER + "Sound/Water bubbles";

    //vo
    public static string VO_AhHa = SOUND_FOLDER + "VO/Ah ha";
    
    /// <summary>
    /// Voice lines are in the VO subfolder; the field names shorten the spoken text, so the path,
    /// not the name, is what must match the asset.
    /// </summary>
    public static string VO_Beautiful = SOUND_FOLDER + "VO/Beautiful";
    public static string VO_Butter_the_cake_molds = SOUND_FOLDER + "VO/Butter the cake molds with a light layer";
    public static string VO_Choose_the_shape_cutter = SOUND_FOLDER + "VO/Choose the shape cutter of your cookies";
    public static string VO_Creative = SOUND_FOLDER + "VO/Creative";
    public static string VO_Delicious = SOUND_FOLDER + "VO/Delicious";
    public static string VO_EatOrServe = SOUND_FOLDER + "VO/Do you want to eat the food or serve it to customers";
    public static string VO_Know_what_I_want = SOUND_FOLDER + "VO/I know what I want";
    public static string VO_Fabulous = SOUND_FOLDER + "VO/Fabulous";
    public static string VO_Spoon_rice_into_bowl = SOUND_FOLDER + "VO/Finally, spoon some rice into the bowl and enjoy";
    public static string VO_Choose_your_favorite_meat = SOUND_FOLDER + "VO/Firstly, choose your favorite meat";
    public static string VO_Frost_the_cookies_some_sweetness = SOUND_FOLDER + "VO/Frost the cookies some sweetness";
    public static string VO_GoodJob = SOUND_FOLDER + "VO/Good job";
    public static string VO_Good = SOUND_FOLDER + "VO/Good";
    public static string VO_Great_choice = SOUND_FOLDER + "VO/Great choice";
    /// <summary>
    /// VO_Great is in the lists of tacoFoodChoose, riceFinish and photoRandom.
    /// </summary>
    public static string VO_Great = SOUND_FOLDER + "VO/Great";
    public static string VO_Hello = SOUND_FOLDER + "VO/Hello";
    public static string VO_Hi2 = SOUND_FOLDER + "VO/Hi 2";
    public static string VO_Hi = SOUND_FOLDER + "VO/Hi";
    public static string VO_It_smells_sooooo_good = SOUND_FOLDER + "VO/It smells sooooo good";
    /// <summary>
    /// The file name has no apostrophe in "its", so the path must be written that way.
    /// </summary>
    public static string VO_Keep_stirring_until_its_even = SOUND_FOLDER + "VO/Keep stirring until its even"; 
    /// <summary>
    /// This points into VO, not Sound, so it is a different path from Sound_KidsLaughing3.
    /// </summary>
    public static string VO_KidsLaughing3 = SOUND_FOLDER + "VO/Kids Laughing 3";
    /// <summary>
    /// CakeMakeView.startGame plays this as its second voice line; the path keeps the apostrophe
    /// and the hyphen in "3-tier".
    /// </summary>
    public static string VO_Decorate_cake = SOUND_FOLDER + "VO/Let's decorate the 3-tier cake with bright flowers and flora";
    public static string VO_Get_well_done = SOUND_FOLDER + "VO/Let's get it well done";
    public static string VO_Make_cookies_with_patterns = SOUND_FOLDER + "VO/Let's make some cookies with classic Mexican patterns";
    public static string VO_Make_with_beautiful_glass_gem_corn = SOUND_FOLDER + "VO/Let's make some with beautiful glass gem corn";
    public static string VO_Play = SOUND_FOLDER + "VO/Let's play";
    public static string VO_Take_a_picture = SOUND_FOLDER + "VO/Let's take a picture for the lovely customers";
    public static string VO_MexicanBirthdayCake = SOUND_FOLDER + "VO/Mexican Birthday Cake";
    public static string VO_Spread_joy_and_happiness = SOUND_FOLDER + "VO/Mexican cookies can spread joy and happiness";
    public static string VO_MexicanCookies = SOUND_FOLDER + "VO/Mexican Cookies";
    public static string VO_MexicanFoodsMaker = SOUND_FOLDER + "VO/Mexican Foods Maker";
    public static string VO_Mexican_rice_skillet_the_most_common_foods = SOUND_FOLDER + "VO/Mexican rice skillet is one of the most common foods in Mexico";
    public static string VO_MexicanRiceSkillet = SOUND_FOLDER + "VO/Mexican Rice Skillet";
    public static string VO_Corn_looks_sooooooo_yummy = SOUND_FOLDER + "VO/Mexican street corn looks sooooooo yummy";
    public static string VO_MexicanStreetCorn = SOUND_FOLDER + "VO/Mexican Street Corn";
    public static string VO_Nice = SOUND_FOLDER + "VO/Nice";
    public static string VO_Not_bad = SOUND_FOLDER + "VO/Not bad";
    /// <summary>
    /// The number is part of the file name, not a value the code uses.
    /// </summary>
    public static string VO_Simmer_15_minutes = SOUND_FOLDER + "VO/Now simmer the rice for 15 minutes";
    public static string VO_Oh_yeah = SOUND_FOLDER + "VO/Oh yeah";
    public static string VO_Choose_favorite_food = SOUND_FOLDER + "VO/Open the menu to choose your favorite Mexican food";
    public static string VO_Pick_flavor = SOUND_FOLDER + "VO/Pick the cookie flavor please";
    public static string VO_Cheese_is_slowly_melting = SOUND_FOLDER + "VO/See, the cheese is slowly melting";
    public static string VO_Sweet = SOUND_FOLDER + "VO/Sweet";
    public static string VO_Taco_is_the_most_famous_Mexican_Food = SOUND_FOLDER + "VO/Taco is the most famous Mexican Food";
    public static string VO_Taco = SOUND_FOLDER + "VO/Taco";
    public static string VO_Thank_you = SOUND_FOLDER + "VO/Thank you";
    /// <summary>
    /// startGame plays this before VO_Decorate_cake.
    /// </summary>
    public static string VO_Birthday_Cake_looks_gorgeous = SOUND_FOLDER + "VO/The Mexican Birthday Cake looks gorgeous";
    public static string VO_Bake_food_about_30_minutes = SOUND_FOLDER + "VO/Then bake your food about 30 minutes";
    public static string VO_Add_veggies_to_taco = SOUND_FOLDER + "VO/Then, add some veggies for your taco";
    public static string VO_Want_some_candies_on_top = SOUND_FOLDER + "VO/They also want some candies on top";
    public static string VO_Try_automatic_mixer = SOUND_FOLDER + "VO/Try automatic mixer to mix your food even quicker";
    public static string VO_Uh_huh = SOUND_FOLDER + "VO/Uh-huh";
    public static string VO_Voila_cant_wait = SOUND_FOLDER + "VO/Voila cant wait to try";
    public static string VO_Well_done = SOUND_FOLDER + "VO/Well done";
    public static string VO_About_some_fruits = SOUND_FOLDER + "VO/What about some fruits";
    public static string VO_Which_lace_is_the_best = SOUND_FOLDER + "VO/Which lace is the best";
    public static string VO_Which_one_do_you_want_to_try = SOUND_FOLDER + "VO/Wow so many flavors which one do you want to try";
    public static string VO_You_are_very_talented = SOUND_FOLDER + "VO/Wow you are very talented";
    public static string VO_Yo_Ho = SOUND_FOLDER + "VO/Yo Ho";
    /// <summary>
    /// This is also one of the twelve entries in tacoFoodChoose.
    /// </summary>
    public static string VO_Yummy = SOUND_FOLDER + "VO/Yummy";

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to Length
    /// - 1; with 12 entries, each path has a 1 in 12 chance.
    /// </summary>
    public static string tacoFoodChoose () {
        // The array is rebuilt on each call and reads the fields' current values, mixing VO lines
        // with two Sound-folder laughs.
        string [] tacoArr = {VO_Beautiful,Sound_KidsLaughing2,Sound_KidsLaughing3,VO_Know_what_I_want ,VO_Uh_huh,VO_Oh_yeah ,VO_AhHa, VO_Yummy,VO_Great  ,VO_Delicious,VO_Nice,VO_Fabulous};
        // Random here is UnityEngine.Random, since the file imports no System namespace.
        int ran = Random.Range (0, tacoArr.Length);
        return tacoArr [ran];
    }

    /// <summary>
    /// With three entries, each path comes back about one time in three.
    /// </summary>
    public static string riceFinish () {
        string [] riceArr = {VO_It_smells_sooooo_good,VO_Great,VO_AhHa};
        int ran = Random.Range (0, riceArr.Length);
        return riceArr [ran];
    }
    /// <summary>
    /// This follows the same pattern as riceFinish, with VO_Good in place of the smell line.
    /// </summary>
    public static string photoRandom () {
        string [] arr = {VO_Good ,VO_Great ,VO_AhHa };
        int ran = Random.Range (0, arr.Length);
        return arr [ran];
    }
    /// <summary>
    /// Picks one of its three entries with the same index rule as tacoFoodChoose.
    /// </summary>
    public static string chooseLoading () {
        string [] arr = {Sound_Loading2 ,Sound_Loading2 ,Sound_MagicEffect };
        int ran = Random.Range (0, arr.Length);
        return arr [ran];
    }

}
