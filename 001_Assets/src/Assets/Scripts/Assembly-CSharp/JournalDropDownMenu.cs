/*
 * Builds a column of category buttons under buttonsParent and slides that parent up and down to
 * hide or show them. Initialize creates the buttons and places the list at its hidden height.
 * OpenCategoryList and CloseCategoryList reset a progress value to 0 and choose a start and end
 * height, and Update eases the parent between them until progress reaches 1. Initialize must run
 * before Update or either list call, because they read _buttons.Length.
 */
using UnityEngine;

public class JournalDropDownMenu : MonoBehaviour 
{
    public static JournalDropDownMenu Instance;

    public GameObject categoryButtonPrefab;
    public Transform buttonsParent;


    private float _categoriesMoveProgress;
    private float _oldCategoryY;
    private float _targetCategoryY;
    private Transform _transform;
    private CategoryButton[] _buttons;

    public bool showEmptyCategories = true;
    public float ButtonYOffset;
    public float BaseDownOffset;

    private float _heightPerCategory = 41;


    public bool categoriesOpen { get; private set; }



    // Use this for initialization
    void Awake () 
	{
        _transform = transform;
        Instance = this;
        categoriesOpen = false;
        // Starting at 1 keeps Update idle until a list call resets it.
        _categoriesMoveProgress = 1;
	}

    public void Initialize(JournalCategory[] categories)
    {
        Vector3 pos = _transform.position;



        _buttons = new CategoryButton[categories.Length];
        for (int i = 0; i < categories.Length; i++)
        {


            Transform obj = ((GameObject)Instantiate(categoryButtonPrefab)).transform;
            obj.parent = buttonsParent;
            // Each button sits ButtonYOffset lower than the one before. With an offset of 40,
            // button 2 is at local y -80.
            obj.localPosition = Vector3.zero + (Vector3.down * ButtonYOffset * i);
            obj.localScale = Vector3.one;
            CategoryButton button = obj.GetComponentInChildren<CategoryButton>();
            button.label.text = categories[i].categoryName;
            button.category = categories[i];

            _buttons[i] = button;
        }


        _oldCategoryY = 0;
        // The hidden height is 1.5 offsets per button above zero, so 3 buttons with offset 40 give
        // 180. Progress is 1 here, so the parent is placed directly at that height.
        _targetCategoryY = 0 + (ButtonYOffset * 1.5f) * (_buttons.Length);

        buttonsParent.localPosition = new Vector3(buttonsParent.localPosition.x, Mathf.Lerp(_oldCategoryY, _targetCategoryY, _categoriesMoveProgress), buttonsParent.localPosition.z);
    }
	
	// Update is called once per frame
	void Update () 
	{
        if (_categoriesMoveProgress < 1)
        {
            // The step grows with the button count and shrinks as progress nears 1, which gives an
            // ease-out. The 0.05 keeps it from stalling just short of 1. Progress may overshoot 1,
            // and Mathf.Lerp clamps it.
            _categoriesMoveProgress += (Time.deltaTime * 2 * _buttons.Length) * ((1 - _categoriesMoveProgress) + 0.05f);
            buttonsParent.localPosition = new Vector3(buttonsParent.localPosition.x, Mathf.Lerp(_oldCategoryY, _targetCategoryY, _categoriesMoveProgress), buttonsParent.localPosition.z);
        }

	}

    public void CloseCategoryList()
    {
        _categoriesMoveProgress = 0;
        _targetCategoryY = 0 + (ButtonYOffset * 1.5f) * (_buttons.Length);
        // Starting from the current height lets a reversal in mid-slide continue from where the
        // list is instead of jumping.
        _oldCategoryY = buttonsParent.localPosition.y;
        categoriesOpen = false;
       
    }

    public void OpenCategoryList()
    {
        _categoriesMoveProgress = 0;
        // The open position is BaseDownOffset below zero.
        _targetCategoryY = 0 - BaseDownOffset;
        _oldCategoryY = buttonsParent.localPosition.y;
        categoriesOpen = true;
    }
}
