/*
 * AchievementObject assets hold an achievement's icon, localization keys and flag.
 * AchievementPopup stores itself as the static instance on Start. When asked, it shows the
 * achievement's icon and localized name, calls the UI hider's Show with 4, and plays its sound
 * unless the sound is already playing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ach", menuName = "Achievements/Achievement", order = 1)]
public class AchievementObject : ScriptableObject
{
    public Sprite icon;
    public string nameKey;
    public string descriptionKey;
    public string flag;
}
public class AchievementPopup : MonoBehaviour
{
    public static AchievementPopup instance;
    public TextMeshProUGUI nameMesh;
    public Image icon;
    public scrUIhider UIhider;
    public AudioSource audioSource;
    private AchievementObject achievement;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    public void PopupAchievement(AchievementObject newAchievement)
    {
        achievement = newAchievement;
        icon.sprite = achievement.icon;
        // This needs LocalizationManager.instance to be set before any popup is raised.
        nameMesh.text = LocalizationManager.instance.GetLocalizedValue(achievement.nameKey);
        UIhider.Show(4f);
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }
}
