using UnityEngine;

/// <summary>
/// A tab of the team menu showing one character (NewStatusScreen, NewTraitsScreen).
/// </summary>
public class NewMenuScreen : MonoBehaviour
{
    public PlayerCharacter Character;

    public virtual void Display(PlayerCharacter character)
    {
        gameObject.SetActive(true);
        Character = character;
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
