using UnityEngine;

/// <summary>
/// A tab of the team menu showing one character (NewStatusScreen, NewTraitsScreen): shown while its tab
/// is the active one (TeamMenuScreen reads the tab's activeSelf).
/// </summary>
public class NewMenuScreen : MonoBehaviour
{
    public virtual void Display(PlayerCharacter character)
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
