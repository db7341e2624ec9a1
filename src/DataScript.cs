/*
 * Holds the player's saved game state and shared lookup data behind a static Instance, which the
 * first Awake sets. Awake loads progress, bicycle, color, character, gender, tutorial and
 * new-bicycle flags from PlayerPrefs, and each setter writes its key back and saves at once.
 * ChekCloud records the level being played in m_NowLevel, which NextLevel and CanShowRateUs
 * compare against. Rider skins come from mapping a character index and gender to positions in
 * RiderSkins, and PlayMusic picks background tracks at random.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DataScript : MonoBehaviour {
	public enum TransitionMethod
	{
		Default,
		Tween,
		None,
	}
	public static DataScript Instance;

    /// <summary>
    /// Highest unlocked level, loaded from "CurrentLevel" with 1 as the default and advanced by
    /// NextLevel.
    /// </summary>
    public int m_CurrentLevel;
    /// <summary>
    /// Level currently being played, set by ChekCloud.
    /// </summary>
    public int m_NowLevel;
    /// <summary>
    /// Levels per location; ChekCloud divides by this to get m_LocationID.
    /// </summary>
    public int m_LevelsOnWorld = 7;
	public int m_CharacterID;
	public int m_ButtonMapID;
	public bool isArcade = false;

	public bool isCloud = false;
	public bool isNewBicycle = false;
    public int m_BicycleID;
    public int m_LocationID;
    public int m_BicycleSkinID;
    public int m_BicycleColorID;
    /// <summary>
    /// Location IDs for which ChekCloud sets isCloud.
    /// </summary>
    public int[] m_LocationWithCloud;

    /// <summary>
    /// A value of 1 selects girl rider skins. ChoiceGender stores 2 for boys and a missing key
    /// reads as 0, and both of these take the non-girl branch in GetSkinID and SetRiderSkin.
    /// </summary>
    public int m_Gender;

    public Material m_Material;

    public bool isTutorial;

    public Color[] m_Colors;

    public Color[] m_KonfettiColorss;

    public Color[] m_TextColors;

    public PolygonCollider2D[] PlayerColliders;

    public string[] RiderSkins;
    public string[] RiderBoySkins;
    public string[] RiderGirlSkins;

    public string[] BicycleSkins;

    string[] m_Laughings;

    string[] BackMusic;

    public Sprite[] m_ListOfBicyclePazls;
    public Sprite[] BicycleFullPazl;


    public DataScript(){
    	m_Colors = new Color[6];
        m_Colors[0] = new Color(1f, 0.9764706f, 0.10980392f, 1f);
        m_Colors[1] = new Color(1f, 0.007843138f, 0.007843138f, 1f);
        m_Colors[2] = new Color(1f, 0.61960787f, 0.043137256f, 1f);
        m_Colors[3] = new Color(0.7490196f, 0.9254902f, 0.34901962f, 1f);
        m_Colors[4] = new Color(0.8627451f, 0.003921569f, 0.6627451f, 1f);
        m_Colors[5] = new Color(0.101960786f, 0.7411765f, 1f, 1f);

        m_KonfettiColorss = new Color[8];
        m_KonfettiColorss[0] = new Color(0.49411765f, 1f, 0.2627451f, 1f);
        m_KonfettiColorss[1] = new Color(0.9882353f, 0.2784314f, 0.21176471f, 1f);
        m_KonfettiColorss[2] = new Color(0.27058825f, 0.9607843f, 1f, 1f);
        m_KonfettiColorss[3] = new Color(0.18039216f, 0.2f, 1f, 1f);
        m_KonfettiColorss[4] = new Color(1f, 0.06666667f, 0.972549f, 1f);
        m_KonfettiColorss[5] = new Color(1f, 1f, 0, 1f);
        m_KonfettiColorss[6] = new Color(1f, 0.73333335f, 0.39607844f, 1f);
        m_KonfettiColorss[7] = new Color(0.015686275f, 1f, 0.5529412f, 1f);

        m_TextColors = new Color[5];
        m_TextColors[0] = new Color(1f, 1f, 1f, 1f);
        m_TextColors[1] = new Color(1f, 1f, 1f, 1f);
        m_TextColors[2] = new Color(1f, 1f, 1f, 1f);
        m_TextColors[3] = new Color(1f, 1f, 1f, 1f);
        m_TextColors[4] = new Color(1f, 1f, 1f, 1f);


        // Order matters because GetSkinID and SetRiderSkin refer to entries by position, e.g. 5 is
        // HippoGirl and 9 is RhinoBoy.
        RiderSkins = new string[11]{
            "Cat", "Dog", "GiraffeBoy", "GiraffeGirl", "HippoBoy", "HippoGirl", "PandaBoy", "PandaGirl", "Raccoon", "RhinoBoy", "RhinoGirl"
        };

        RiderBoySkins = new string[5]{
            "HippoBoy", "PandaBoy", "RhinoBoy", "GiraffeBoy", "RaccoonBoy"
        };

        RiderGirlSkins = new string[5]{
            "HippoGirl", "PandaGirl", "RhinoGirl", "GiraffeGirl", "CatGirl"
        };

        BicycleSkins = new string[6]{
            "Bicycle1", "Bicycle5", "Bicycle4", "Bicycle3", "Bicycle6", "Bicycle2"
        };

        m_Laughings = new string[]{
            "Smex 1", "Smex 2", "Smex 3", "Smex 4", "Smex 5", "Smex 6", "Smex 7",
        };

        BackMusic = new string[10]{
            "Kid lounge 1 Loop", "Kid lounge 2 Loop", "Kid lounge 3 Loop", "Kid lounge 4 Loop", "Kid lounge 5 Loop",
            "Kid melody 10 Loop", "Kid melody 16 Loop", "Kids melody 22 Loop", "Kids melody 25 Loop", "Kids melody 30 Loop"
        };

        // Starting at float.MinValue makes the first PlayMusic call pass its 30-second check
        // whatever Time.time is.
        m_TimeLastChangeSong = float.MinValue;

        // Levels at which CanShowRateUs returns true.
        allowed_levels = new List<int>();
        allowed_levels.Add(3);
        allowed_levels.Add(8);
    }

    int m_LastSong;
    float m_TimeLastChangeSong;

    /// <summary>
    /// Switches to a different random track at most once per 30 seconds of game time; calls in
    /// between do nothing.
    /// </summary>
    public void PlayMusic(){
        if(Time.time - m_TimeLastChangeSong > 30f){
            int lastSongIndex = m_LastSong;
            // Redraws until the index differs from the previous one, so a track never plays twice
            // in a row. Integer Random.Range excludes the upper bound, giving 0 to 9.
            while(m_LastSong == lastSongIndex){
                m_LastSong = Random.Range(0, BackMusic.Length);
            }
            AudioController.PlayMusic(BackMusic[m_LastSong], -1f);
            m_TimeLastChangeSong = Time.time;
        }
    }

    void Awake()
    {
    	// Only the first instance becomes Instance and loads saved state; later instances keep
    	// their default field values.
    	if(!Instance)
        {
            Instance = this;
            m_CurrentLevel = PlayerPrefs.GetInt ("CurrentLevel", 1);
            m_BicycleSkinID = PlayerPrefs.GetInt ("Bicycle", 0);
            m_BicycleColorID = PlayerPrefs.GetInt ("Color", 0);
            m_CharacterID = PlayerPrefs.GetInt("Character", 0);
            m_Gender = PlayerPrefs.GetInt("Gender", 0);
            // The tutorial stays on until CloseTutorial stores 1 under this key.
            isTutorial = PlayerPrefs.GetInt ("Tutorial", 0) == 0;
            isNewBicycle = PlayerPrefs.GetInt("NewBicycle", 0) != 0;
        }
    }

    List<int> allowed_levels;

    /// <summary>
    /// True only when the level recorded by ChekCloud is 3 or 8.
    /// </summary>
    public bool CanShowRateUs()
    {
        return allowed_levels.Contains(m_NowLevel);
    }

    /// <summary>
    /// Отчистка всех настроек, включая покупки 
    //  </summary>

    private void ClearData()
    {
        // Removes stored keys only; fields that Awake already loaded keep their values.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
    
    public void CloseTutorial(){
    	isTutorial = false;
    	PlayerPrefs.SetInt ("Tutorial", 1);
        PlayerPrefs.Save();
    }

    public string GetLaughing(){
    	// Integer Random.Range excludes the maximum, so any of the seven entries can be returned.
    	return m_Laughings[Random.Range(0, m_Laughings.Length)];
    }

    /// <summary>
    /// Clears the flag that NextLevel raises on every seventh level, both in memory and in storage.
    /// </summary>
    public void SetNewBicycle(){
    	isNewBicycle = false;
    	PlayerPrefs.SetInt ("NewBicycle", 0);
        PlayerPrefs.Save();
    }

    public bool isDrawPoints = false;

    /// <summary>
    /// Records the played level and derives its location. With 7 levels per location, level 15
    /// gives (15 - 1) / 7 = 2. isCloud ends true if that location appears anywhere in
    /// m_LocationWithCloud.
    /// </summary>
    public void ChekCloud(int index){
        m_NowLevel = index;
    	m_LocationID = (index - 1) / m_LevelsOnWorld;
    	isCloud = false;
    	for (int j = 0; j < m_LocationWithCloud.Length; j++) {
			if(m_LocationWithCloud[j] == m_LocationID){
				isCloud = true;
			}
		}
    }

    public void PlayOnCLick(){
        AudioController.PlaySound("Button - Click", AudioController.StreamGroup.FX, 1f, false, 1f);
        Vibration.Vibrate(10);
    }
    
    /// <summary>
    /// Maps a character index and m_Gender to a RiderSkins position, using the same table as
    /// SetRiderSkin. For index 2, gender 1 gives 10 (RhinoGirl) and any other gender gives 9
    /// (RhinoBoy). Indices outside 0 to 4 return 5.
    /// </summary>
    public int GetSkinID(int index){
    	switch (index)
    	{
    	case 0:
    		if(m_Gender == 1){
    			return 5;
    		}
    		else
    		{
    			return 4;
    		}
    	case 1:
    		if(m_Gender == 1){
    			return 7;
    		}
    		else
    		{
    			return 6;
    		}
    	case 2:
    		if(m_Gender == 1){
    			return 10;
    		}
    		else
    		{
    			return 9;
    		}
    	case 3:
    		if(m_Gender == 1){
    			return 3;
    		}
    		else
    		{
    			return 2;
    		}
    	case 4:
    		if(m_Gender == 1){
    			return 0;
    		}
    		else
    		{
    			return 8;
    		}
    	default:
    		return 5;
    	}
    }

    /// <summary>
    /// Applies the skin for Instance's character and gender to the given bicycle, passing both the
    /// name and its RiderSkins index. Character IDs outside 0 to 4 make no call.
    /// </summary>
    public void SetRiderSkin(BicycleScript m_BicycleScript){
    	

    	switch (Instance.m_CharacterID)
	    {
	    case 0:
	        if(Instance.m_Gender == 1){
	            m_BicycleScript.SetRiderSkin(RiderSkins[5], 5);
	        }
	        else{
	            m_BicycleScript.SetRiderSkin(RiderSkins[4], 4);
	        }
	        break;
	    case 1:
	        if(Instance.m_Gender == 1){
	            m_BicycleScript.SetRiderSkin(RiderSkins[7], 7);
	        }
	        else{
	            m_BicycleScript.SetRiderSkin(RiderSkins[6], 6);
	        }
	        break;
	    case 2:
	        if(Instance.m_Gender == 1){
	            m_BicycleScript.SetRiderSkin(RiderSkins[10], 10);
	        }
	        else{
	            m_BicycleScript.SetRiderSkin(RiderSkins[9], 9);
	        }
	        break;
	    case 3:
	        if(Instance.m_Gender == 1){
	            m_BicycleScript.SetRiderSkin(RiderSkins[3], 3);
	        }
	        else{
	            m_BicycleScript.SetRiderSkin(RiderSkins[2], 2);
	        }
	        break;
	    case 4:
	        if(Instance.m_Gender == 1){
	            m_BicycleScript.SetRiderSkin(RiderSkins[0], 0);
	        }
	        else{
	            m_BicycleScript.SetRiderSkin(RiderSkins[8], 8);
	        }
	        break;
	    }
    }

    /// <summary>
    /// Unlocks the next level only when the finished level is the furthest one unlocked; replaying
    /// an earlier level only clears isDrawPoints.
    /// </summary>
    public void NextLevel(){
        if(m_NowLevel == m_CurrentLevel){
            
            // The level cannot pass 36: at 35 it advances once more, and after that this branch is
            // skipped.
            if(m_CurrentLevel <= 35){
                m_CurrentLevel++;
                
                PlayerPrefs.SetInt ("CurrentLevel", m_CurrentLevel);
                // Uses a literal 7 rather than m_LevelsOnWorld, so reaching 7, 14, 21, 28 or 35
                // marks a new bicycle. For example, finishing level 13 as the furthest gives 14,
                // which sets the flag.
                if(m_CurrentLevel % 7 == 0){
                    PlayerPrefs.SetInt("NewBicycle", 1);
                    isNewBicycle = true;
                }
                PlayerPrefs.Save();
                // isDrawPoints ends true only when the new level is at most 35, so the step from
                // 35 to 36 leaves it false.
                isDrawPoints = true;
                if(m_CurrentLevel > 35)
                    isDrawPoints = false;
            }
            else{
                isDrawPoints = false;
            }
            
        }
        else{
            isDrawPoints = false;
        }
        

    }

    public void ChangeColor(int index){
    	m_BicycleColorID = index;
    	PlayerPrefs.SetInt ("Color", m_BicycleColorID);
        PlayerPrefs.Save();
    }

    public void SetCharacter(int index){
        m_CharacterID = index;
        PlayerPrefs.SetInt ("Character", m_CharacterID);
        PlayerPrefs.Save();
    }

    public void SetBicycle(int index){
        // Selecting the current bicycle does nothing.
        if(m_BicycleSkinID != index){
            // Runs before m_BicycleSkinID is overwritten so the garage receives both the old and
            // the new ID.
            GarageController.Instance.ChangeRider(m_BicycleSkinID, index);
            m_BicycleSkinID = index;
            // Takes the new bicycle's color from the garage and saves it through ChangeColor
            // before the bicycle key is saved.
            ChangeColor (GarageController.Instance.GetBicycleColor (index));
            PlayerPrefs.SetInt ("Bicycle", m_BicycleSkinID);
            PlayerPrefs.Save();
            Debug.Log(index);
        }
        
    }

    public void ChoiceGender(bool isGirl){
        if(isGirl){
            PlayerPrefs.SetInt("Gender", 1);
            m_Gender = 1;
        }
        else{
            PlayerPrefs.SetInt("Gender", 2);
            m_Gender = 2;
        }
        PlayerPrefs.Save();
    }
}
