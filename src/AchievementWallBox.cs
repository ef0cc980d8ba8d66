using UnityEngine;

public class AchievementWallBox : MonoBehaviour
{
    public AchievementObject achievementObject;
    public CanvasGroup fadeGroup;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the tile brightens as soon as the flag is saved; locked ones
        // stay at half alpha.
        if (scrAchievementManager.instance.CheckForSavedAchievent(achievementObject.flag))
        {
            fadeGroup.alpha = 1;
        }
        else
        {
            fadeGroup.alpha = 0.5f;
        }
    }
}
