using UnityEngine;

public class NewPageSwipe : MonoBehaviour {

    private bool MouseDown = false;    // Whether mouse is clicked or not
    public bool Swiping = false;

    private bool MenuActive = false;

    private Vector3 OldPosition;
    private Vector3 NewPosition;

    private Vector3 screenPoint;
    private Vector3 curScreenPoint;
    private Vector3 offset;
    public Vector3 startedSwipePoint = Vector3.zero;

    public float TopSpeed;
    public float StopSpeed;

    private Vector3 _Velocity;
    public float _time = 0;

    // Y Flick/Drag Variables
    float swipeValueY;

    public Camera Cam;
    public GameObject CamHolder;
    private GameObject ComicInputHandlerObject;     // Access to comic to see what Waypoint it is on
    private ComicWaypoint CurrentWaypoint;     // Waypoint comic is on currently

    public ComicWaypoint newLockPoint;    // Lock point for situations where it is different than current point

    // Bounds for clamping
    public Vector2 WaypointClamp;
    public Vector2 TopClampPosition;

    public bool WaypointLock;  // Bool for whether you are at the waypoint or not

    public bool IsSwiping;

    private GameObject Menu;

    void Awake() {
        this.Menu = GameObject.FindGameObjectWithTag("Menu");

		this.CamHolder.rigidbody.inertiaTensor = new Vector3(1f, 1f, 1f);
    }

    #region Initialization Functions
    // Use this for initialization
    void Start() {
        this.ComicInputHandlerObject = GameObject.Find("Comic Input Handler");

    }

    #region Function that Seems Pointless

    // Update is called once per frame
    void Update() {
        // Requires an object named "Comic Input Handler" that carries NewComicInputHandler.
        NewComicInputHandler comic = this.ComicInputHandlerObject.GetComponent<NewComicInputHandler>();
        if ( Input.GetMouseButtonDown(0) ) {
            this.startedSwipePoint = Input.mousePosition;
        }
        // Acts only on release, only when not over an NGUI widget, and only while movement is
        // unlocked.
        if ( !Input.GetMouseButtonUp(0) || UICamera.hoveredObject != null || comic.IsMovementLocked ) {
            return;
        }
        // a swipe down goes back a page, a tap or a swipe up goes on, never past either end
        if ( this.startedSwipePoint.y - Input.mousePosition.y >= 40 ) {
            // mousePosition is in pixels with y pointing up. Pressing at y 300 and releasing at
            // 250 gives 50, which is at least 40, so it counts as a swipe down.
            if ( comic.CurrentWaypoint.Previous != null ) {
                comic.MoveToPrevious();
            }
        } else if ( comic.CurrentWaypoint.Next != null ) {
            comic.MoveToNext();
        }
    }

    // Function to clamp the camera movement and set whether the camera is on a waypoint
    public void WaypointCheck() {
        CurrentWaypoint = this.ComicInputHandlerObject.GetComponent<NewComicInputHandler>().CurrentWaypoint;   // Get current waypoint

        if ( CurrentWaypoint == null ) {
            Debug.Log("Current WAypoint is null!");
            return;
        }

        // A lock point other than the current waypoint overrides the clamp target. Both targets
        // add 3.5 to x and y.
        if ( newLockPoint != null && newLockPoint != CurrentWaypoint ) {
            // Clamp to New Lock Point
            this.WaypointClamp = new Vector2(this.newLockPoint.transform.position.x + 3.5f, this.newLockPoint.transform.position.y + 3.5f);
        } else {
            // Clamp to Current Waypoint
            this.WaypointClamp = new Vector2(this.CurrentWaypoint.transform.position.x + 3.5f, this.CurrentWaypoint.transform.position.y + 3.5f);
        }

    }
    // Function to clamp the camera movement, and set whether the camera is in the menu or not
    public void Clamp() {
        // Y is kept between WaypointClamp.y and TopClampPosition.y. If the bounds cross, the lower
        // one is applied last and wins.
        if ( this.gameObject.transform.position.y > this.TopClampPosition.y ) {
            this.gameObject.transform.position = new Vector3(transform.position.x, this.TopClampPosition.y, transform.position.z);
        }
        if ( this.gameObject.transform.position.y < WaypointClamp.y ) {
            this.gameObject.transform.position = new Vector3(transform.position.x, WaypointClamp.y, transform.position.z);
        }


        float togo = Mathf.Abs(this.gameObject.transform.position.y - this.WaypointClamp.y);
        // WaypointLock means the object is within 0.1 units of the lower bound.
        if ( togo <= 0.1f ) {
            WaypointLock = true;
        } else {
            WaypointLock = false;
        }
    }
    #endregion

    #endregion
}
