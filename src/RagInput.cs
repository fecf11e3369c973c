/*
 * Reads mouse or touch input for the play screen. Button state and position come straight from
 * Unity's Input for button 0. The derived properties map that position through the tk2d camera
 * into world space, then into the coordinates of the current PlayState.
 */
using UnityEngine;

public class RagInput : MonoBehaviour {
	protected static bool lastZoom = false;
	protected static float lastTouchDist = 1f;
	protected static Vector2 lastTouchCenter = Vector2.zero;
	protected const float ZOOM_THRESHOLD = 6f; // has to zoom by this much to convert to zoom
	protected const float PAN_THRESHOLD = 5f; // has to pan by this much to convert to pan
	protected static int lastNumTouches = 0;
	protected static Vector3 lastMousePosition;
	
	protected const float MAX_ZOOM_BOUNCE = 2.5f;
	protected const float MAX_ZOOM = 3f;
	protected const float MIN_ZOOM = 1f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public static void maybeUpdateZoom(PlayState playState){
		if (!playState.smallScreen){
			return;
		}
	}
	
	public static Vector2 mouseGridActualPos{ get {
	    Vector2 worldMousePos = tk2dCamera.inst.mainCamera.ScreenToWorldPoint( mousePosition );
		// Undoes PlayState's translation and scale. For example, world x 300 with the PlayState at
		// x 100 and scale 2 gives 100.
		return new Vector2((worldMousePos.x - PlayState.instance.transform.position.x)/PlayState.instance.transform.localScale.x, (worldMousePos.y - PlayState.instance.transform.position.y)/PlayState.instance.transform.localScale.y);
	}}
	
	public static bool MouseOnGrid{ get {
	    // Counts as on the grid only when world x is over 100 and no zoom is flagged.
	    return (tk2dCamera.inst.mainCamera.ScreenToWorldPoint( mousePosition ).x > 100 && !lastZoom);
	}}
	
	public static bool GetMouseDown{ get {
		return Input.GetMouseButtonDown(0);
	}}
	
	public static bool GetMouseUp{ get {
		return Input.GetMouseButtonUp(0);
	}}
	
	public static bool GetMouse{ get {
		return Input.GetMouseButton(0);
	}}
	
	public static Vector3 mousePosition{ get {
		return Input.mousePosition;
	}}
}
