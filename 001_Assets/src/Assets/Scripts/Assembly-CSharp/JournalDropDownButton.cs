/*
 * Toggles the journal's category list on each release of this button. It reads
 * JournalDropDownMenu.Instance.categoriesOpen and calls that menu's open or close method, so the
 * menu alone holds the open/closed state. Both classes publish themselves through a static
 * Instance set in Awake, so the menu must be awake before the first press.
 */
using UnityEngine;

public class JournalDropDownButton : MonoBehaviour 
{
    public static JournalDropDownButton Instance;


    public float buttonOpenY;
    public float buttonHiddenY;
    public float buttonClosedY;

    private float _buttonMoveProgress;
    private float _oldButtonY;
    private float _targetButtonY;
    private Transform _transform;



    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        _transform = transform;
        _buttonMoveProgress = 1;

    }

    void OnPress(bool isDown)
    {
        // Only the release acts. The press-down call is ignored.
        if(isDown == false)
        {
            //not currently in category list
            if(JournalDropDownMenu.Instance.categoriesOpen == false)
            {
                OpenButton();
            }
            //in category list
            else
            {
                CloseButton();
            }
        }
    }

    public void HideButton()
    {
        Debug.Log("Hide");
        JournalDropDownMenu.Instance.CloseCategoryList();
    }

    public void CloseButton()
    {
        Debug.Log("Close");
        JournalDropDownMenu.Instance.CloseCategoryList();
    }

    public void OpenButton()
    {
        Debug.Log("Open");
        JournalDropDownMenu.Instance.OpenCategoryList();
    }

}
