/*
 * Orbits the camera around target by keeping a yaw x and a pitch y and placing the camera at the
 * offset (offsetX, offsetY, -distance), rotated by (y, x), from target.position. Update turns the
 * yaw by a one-finger drag or by automatic spin. A drag stops the spin until startMoveTime seconds
 * pass without another drag. LateUpdate then clamps the pitch and applies the pose every frame.
 */
using UnityEngine;

namespace Game.UI
{
public class CameraRotationMove : MonoBehaviour {

    public Transform target;
    public float distance = 10f;
 
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;

    public float offsetX = 0f;
    public float offsetY = 0f;

    public float x;
    public float y;
 
    private float yMinLimit = -20f;
    private float yMaxLimit = 80f;

    private Vector2 oldPosition1;
    private Vector2 oldPosition2;

    public bool isAutoRotate = false;
    public bool isUseRotate = true;
    private bool isFirstIn = true;

    private float startMoveTime = 2f;
    private float autoMoveXSpeed = 500f;
    private float lastFrameTime;

    /// <summary>
    /// Each argument is in thousandths, and a zero leaves its field unchanged. For example,
    /// distance 12500 becomes 12.5, and startTime 3000 gives a 3-second idle delay. The height
    /// argument sets the pitch y, and range sets offsetX.
    /// </summary>
    public void SetCameraParam(int distance,int height, int speed,int range,int startTime)
    {
        if (distance != 0)
        {
            this.distance = (float)distance / 1000;
        }
        
        if (height != 0)
        {
            y = (float)height / 1000;
        }
        if (speed != 0)
        {
            autoMoveXSpeed = (float)speed / 1000;
        }
        
        if (range != 0)
        {
            offsetX = (float)range / 1000;
        }
        
        if (startTime != 0)
        {
            startMoveTime = (float)startTime / 1000;
        }
    }
	// Use this for initialization
	void Start () 
    {
        // Starting from the current orientation keeps LateUpdate from snapping the camera to a
        // zero yaw and pitch on the first frame.
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
        lastFrameTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
    {
	    if(target == null)
        {
            return;
        }

        if(!isUseRotate)
        {
            return;
        }


        // The first frame that gets past both guards always starts in auto-rotate mode.
        if(isFirstIn)
        {
            isAutoRotate = true;
            isFirstIn = false;
        }
        if(UnityEngine.Input.touchCount == 1)
        {
            if(UnityEngine.Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Only a single moved touch drags the view. An axis delta of 1 with xSpeed 250
                // subtracts 5 degrees. The drag also restarts the idle timer.
                x -= UnityEngine.Input.GetAxis("Mouse X") * xSpeed * 0.02f;
                isAutoRotate = false;
                lastFrameTime = Time.time;
            }
        }

        // lastFrameTime only moves in Start and on a drag, so spinning resumes startMoveTime
        // seconds after the last drag.
        if((Time.time - lastFrameTime) > startMoveTime)
        {
            isAutoRotate = true;
        }
        if(isAutoRotate)
        {
            // With the default speed of 500, the yaw grows by 10 degrees per second.
            x += Time.deltaTime * autoMoveXSpeed * 0.02f;

            Quaternion rotation = Quaternion.Euler(y, x, 0);
            Vector3 position = rotation * new Vector3(offsetX, offsetY, -distance) + target.position;

            transform.rotation = rotation;
            transform.position = position;
        }
        
	}

    /// <summary>
    /// Returns true only when the second pair of points is strictly farther apart than the first;
    /// equal spans give false.
    /// </summary>
    private bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        float leng1 = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
        float leng2 = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
        if (leng1 < leng2)
        {
            return true;
        }
        return false;
    }

    void LateUpdate() {
    
	    if (target) {
	        // This runs after every Update, so the pose is applied even while auto-rotate is off.
	        // The pitch is clamped to -20..80 only here.
	        y = ClampAngle(y, yMinLimit, yMaxLimit);
		
	        Quaternion rotation = Quaternion.Euler(y, x, 0);
        	Vector3 position = rotation * new Vector3(offsetX, offsetY, -distance) + target.position;
        
	        transform.rotation = rotation;
	        transform.position = position;
	    }
	}
	
	static float ClampAngle (float angle, float min, float max) {
		// Wraps by at most one turn before clamping; above 180 an angle reads as the negative
		// pitch it is, as eulerAngles gives 350 for -10.
		if (angle < -360)
			angle += 360;
		if (angle > 180)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
}
