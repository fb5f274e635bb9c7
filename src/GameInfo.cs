/*
 * Holds a minigame's display text, optional tutorial prefab and background music choice.
 * GameControl reads these from the "Info" prefab, and GamePage shows the name and description.
 */
using UnityEngine;

public class GameInfo : MonoBehaviour
{
    public string gameName;
    public string gameDesc;
    public GameObject tutorial = null;
    public Music music;

    /// <summary>
    /// GameControl loads each value's ToString name as an AudioClip under Resources/GamesSong.
    /// Renaming a member therefore breaks its clip lookup. Only nenhuma turns music off; none is
    /// looked up like any other name.
    /// </summary>
    public enum Music
    {
        jazzy,
        sunny,
        clearDay,
        retroSoul,
        nenhuma,
        xmas,
        //inicio trilha 001
        kazoo,
        guitar2,
        jazz,
        eletro,
        drums,
        ukelele,
        goodday,
        zoemusic_001,
        zoemusic_002,
        zoemusic_003,
        zoemusic_004,
        zoemusic_005,
        zoemusic_006,
        zoemusic_007,
        zoemusic_008,
        zoemusic_009,
        zoemusic_010,
        zoemusic_011,
        zoemusic_012,
        zoemusic_013,
        zoemusic_014,
        zoemusic_015,
        zoemusic_016,
        zoemusic_017,
        zoemusic_018,
        zoemusic_019,
        zoemusic_020,
        zoemusic_021,
        zoemusic_022,
        zoemusic_023,
        zoemusic_024,
        zoemusic_025,
        zoemusic_026,
        zoemusic_027,
        none
    }
}
