/*
 * Moves the scene camera in two ways: by touch input (orbit, strafe, pinch zoom) and by animated
 * moves to a point, an object or a group of objects. Update passes touch input on only while user
 * control is enabled and no animation coroutine is running; each animation sets animationActive
 * while it runs. rotationPoint is the shared pivot: a one-finger drag orbits around it, and
 * SetRotationPoint recomputes it by casting along the view after gestures, animations and
 * SetPosition. MoveToObject and MoveCameraToObjects work out a target pose and pass it to
 * MoveToPoint, which ends by updating anatomy LOD and running a one-shot finished callback. Static
 * helpers set the viewport rect and field of view on enabled cameras whose names do not contain
 * "Background".
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class CameraController : MonoBehaviour
{
    public static CameraController controller;
    /// <summary>
    /// One-shot callback that MoveAnimationFinished runs and then clears; a MoveToObject call with
    /// a null action leaves any pending callback in place.
    /// </summary>
    AnimationFinishedAction animationFinishedAction;

    float movementSpeed;
    float rotationSpeed;
    float zoomSpeed;

    /// <summary>
    /// Scales strafe and pinch zoom by the camera's distance from the pivot, kept between 1 and 3;
    /// it changes only during two-finger gestures.
    /// </summary>
    float distanceSpeedMultiplier;

    /// <summary>
    /// Pivot for one-finger orbiting and the point that MoveToObject centres on.
    /// </summary>
    Vector3 rotationPoint;

    /// <summary>
    /// Set by the move, pan and look coroutines; while it is true, Update ignores touch input.
    /// </summary>
    bool animationActive;
    bool userControlEnabled;
    /// <summary>
    /// Touch count from the previous frame, compared with the current one to detect the end of a
    /// gesture.
    /// </summary>
    int previousTouchCount;

    /// <summary>
    /// Set when a single touch begins over UI, so that drag is ignored until the touch ends or
    /// another finger is added.
    /// </summary>
    bool touchStartedOnUI;

	#region Setup
	void Awake()
    {
        controller = this;

        //Set values
        zoomSpeed = 0.05f;
        rotationSpeed = 5.0f;
        movementSpeed = 0.002f;
        userControlEnabled = true;

		//Calculate approxmimate screen size
		float dpi = Screen.dpi; // - NOT ACCURATE!
		// Scales speeds so a swipe of equal physical length moves the camera the same amount on
		// every screen density. When Screen.dpi reports 0 the speeds stay unscaled.
		float screenSizeScaling = dpi > 0 ? 132 / dpi : 1;

        // Speeds are scaled before the multipliers below. Example: dpi 264 gives a factor of 0.5,
        // so zoom ends at 0.05*0.5*3 = 0.075, rotation at 5*0.5*2 = 5 and movement at 0.001.
        zoomSpeed *= screenSizeScaling;
        rotationSpeed *= screenSizeScaling;
        movementSpeed *= screenSizeScaling;

        distanceSpeedMultiplier = 1;

        // Starting pivot lies on the world Y axis at the camera's height.
        rotationPoint = new Vector3(0, transform.position.y, 0);
        previousTouchCount = 0;

        zoomSpeed *= 3.0f;
        rotationSpeed *= 2.0f;
        movementSpeed *= 1.0f;
	}
    #endregion

    #region Controls
    void Update()
    {
        // SetUserControlEnabled(false) and any running animation both block touch input, so
        // gestures can't fight a scripted move.
        if (userControlEnabled && !animationActive)
        {
			TouchControls();
        }

    }

	private void TouchControls()
	{
        // This first block only filters input. Ended and Canceled frames return early, so the last
        // frame of a single touch never moves the camera.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began && AppController.IsPointerOverUIObject())
            {
                touchStartedOnUI = true;
                return;
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                touchStartedOnUI = false;
                return;
            }
            else if (touchStartedOnUI)
            {
                return; //ignore input if touch starts on UI
            }
        }
        else
        {
            // Any touch count other than one clears the UI flag, so a gesture that began on UI
            // becomes usable once a second finger lands.
            if (touchStartedOnUI)
            {
                touchStartedOnUI = false;
            }
        }

        if (Input.touchCount == 1)
        {
            //Rotate camera around point
            Touch touch = Input.GetTouch(0);
            Vector2 deltaPosition = touch.deltaPosition;

            // Yaw around world up through the pivot. Example: a 20 px drag with deltaTime 0.016
            // and rotationSpeed 10 turns the camera 3.2 degrees.
            transform.RotateAround(rotationPoint, Vector3.up, deltaPosition.x * Time.deltaTime * rotationSpeed);

            // eulerAngles.x runs from 0 to 360: values below 90 mean the camera pitches down, and
            // values near 360 mean it pitches up.
            if (transform.eulerAngles.x < 90) //if camera angled down
            {
                // At 85 degrees or more, only a positive y drag is applied, which pitches the
                // camera back up. The check runs before rotating, so one step can pass 85
                // slightly.
                if (transform.eulerAngles.x < 85.0f || deltaPosition.y > 0) //prevent rotating past top (below 85 degrees)
                {
                    transform.RotateAround(rotationPoint, transform.right, -deltaPosition.y * Time.deltaTime * rotationSpeed);
                }
            }
            else //if camera angled up
            {
                // Mirror of the check above: at 275 or less, only a negative y drag is applied,
                // which lowers the upward pitch.
                if (transform.eulerAngles.x > 275.0f || deltaPosition.y < 0) //prevent rotating past bottom (above 275 degrees)
                {
                    transform.RotateAround(rotationPoint, transform.right, -deltaPosition.y * Time.deltaTime * rotationSpeed);
                }
            }
        }
        else if (Input.touchCount == 2)
        {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);

            //Strafe
            Vector2 deltaPosition = (touch0.deltaPosition + touch1.deltaPosition) / 2;

            // Translate uses local space; the left/up vectors and the negated speed make the scene
            // follow the fingers.
            transform.Translate(Vector3.left * deltaPosition.x * movementSpeed * distanceSpeedMultiplier);
            transform.Translate(Vector3.up * deltaPosition.y * -movementSpeed * distanceSpeedMultiplier);


            //Zoom (pinch/expand) - Translate Camera on Local Z axis
            Vector2 touch0PreviousPosition = touch0.position - touch0.deltaPosition;
            // Finger positions from the last frame are rebuilt from deltaPosition, so no per-touch
            // state is needed.
            Vector2 touch1PreviousPosition = touch1.position - touch1.deltaPosition;

            float previousTouchDeltaMag = (touch0PreviousPosition - touch1PreviousPosition).magnitude;
            float touchDeltaMag = (touch0.position - touch1.position).magnitude;

            // Positive when the fingers pinch together, which moves the camera back along its
            // view. Example: spacing grows from 300 to 320 px, the value is -20, and the camera
            // moves forward by 20*deltaTime*zoomSpeed*multiplier.
            float deltaMagnitudeDiff = previousTouchDeltaMag - touchDeltaMag;


            Vector3 translateCoordinates = Vector3.forward * -deltaMagnitudeDiff * Time.deltaTime * zoomSpeed * distanceSpeedMultiplier;
            transform.Translate(translateCoordinates, Space.Self);


            //Pivot - Adjust speed based on distance from center
            float distanceToCenter = Vector3.Distance(transform.position, rotationPoint);
            // The new multiplier applies from the next frame's strafe and zoom.
            distanceSpeedMultiplier = Mathf.Clamp(distanceToCenter, 1, 3);
        }

        //Update pivot point if user stops touching - needs to wait 1 frame to prevent jitter
        if (previousTouchCount >= 2 && Input.touchCount == 0)
        {
            // Ending a two-finger gesture, whether to zero fingers or down to one, recomputes the
            // pivot where the view now points; a one-finger drag ending keeps the old pivot.
            SetRotationPoint();
        }
        else if (previousTouchCount > 1 && Input.touchCount == 1)
        {
            SetRotationPoint();
        }
        // Must be stored after the checks above, since they compare against the previous frame.
        previousTouchCount = Input.touchCount;
	}

	/// <summary>
	/// Mouse version of the touch controls: the right button orbits with the same pitch limits, the
	/// left button strafes without the distance multiplier, and the wheel zooms. Axis values are
	/// multiplied by 10 to match touch pixel deltas.
	/// </summary>
	private void MouseControls()
	{
        if (AppController.IsPointerOverUIObject())
            return;

        if (Input.GetMouseButton(1)) //Rotate Camera
        {
            Vector2 deltaPosition = new Vector2(Input.GetAxis("Mouse X") * 10, Input.GetAxis("Mouse Y") * 10);

            transform.RotateAround(rotationPoint, Vector3.up, deltaPosition.x * Time.deltaTime * rotationSpeed);

            if (transform.eulerAngles.x < 90) //if camera angled down
            {
                if (transform.eulerAngles.x < 85.0f || deltaPosition.y > 0) //prevent rotating past top (below 85 degrees)
                {
                    transform.RotateAround(rotationPoint, transform.right, -deltaPosition.y * Time.deltaTime * rotationSpeed);
                }
            }
            else //if camera angled up
            {
                if (transform.eulerAngles.x > 275.0f || deltaPosition.y < 0) //prevent rotating past bottom (above 275 degrees)
                {
                    transform.RotateAround(rotationPoint, transform.right, -deltaPosition.y * Time.deltaTime * rotationSpeed);
                }
            }

        }
        else if (Input.GetMouseButton(0)) //Strafe Camera
        {
            Vector2 deltaPosition = new Vector2(Input.GetAxis("Mouse X") * 10, Input.GetAxis("Mouse Y") * 10);

            transform.Translate(Vector3.left * deltaPosition.x * movementSpeed);
            transform.Translate(Vector3.up * deltaPosition.y * -movementSpeed);
        }

        //Update rotation point if user stops dragging
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing the left button after a strafe recomputes the pivot; orbiting with the
            // right button leaves it unchanged.
            SetRotationPoint();
        }


        //Zoom
        transform.Translate(Vector3.forward * Input.GetAxis("Mouse ScrollWheel") * 0.1f);

	}
	#endregion

    #region Actions
    public void SetUserControlEnabled(bool value)
    {
        // Affects touch input only; animations already running continue.
        userControlEnabled = value;
    }


    public void MoveToObject(Transform objectTransform)
    {
        // Passes a null action, which keeps any callback already pending.
        MoveToObject(objectTransform, null);
    }

    public void MoveToObject(Transform objectTransform, AnimationFinishedAction action)
    {
        if (action != null)
			animationFinishedAction = action;


        //Find distance from object
        float distance = 1;

        //Check if renderer has max bounds that would prevent camera position too close to the side or straight on
        MeshRenderer meshRenderer = objectTransform.GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            // Example: extents y 0.4 and z 0.5 give 1.0 + 0.4 = 1.4, which a phone raises to 1.5.
            // Without a MeshRenderer the distance stays 1 and the pivot is not moved.
            distance = (meshRenderer.bounds.extents.y * 2.5f) + (meshRenderer.bounds.extents.z * 0.8f);
            rotationPoint = meshRenderer.bounds.center;
        }

        if (AppController.phone && distance < 1.5f)
            distance = 1.5f;
        else if (AppController.tablet && distance < 1.2f)
            distance = 1.2f;



        // Two candidates, on +Z and -Z of the object's transform position (not its bounds centre),
        // at the chosen distance.
        List<Vector3> dirList = new List<Vector3>();

        Vector3 viewObjectBack = objectTransform.position + Vector3.forward * distance;
        dirList.Add(viewObjectBack);

        Vector3 viewObjectFront = objectTransform.position + Vector3.back * distance;
        dirList.Add(viewObjectFront);

        //Find front or behind viewpoint with less objects in the way
        Vector3 bestViewpoint = Vector3.zero;
        // Start value above any likely hit count, so the first candidate normally wins first; ties
        // keep the earlier candidate because the test is strictly less.
        int leastObjectsHit = 1000;

        foreach(Vector3 viewpoint in dirList)
        {
            Vector3 objectCenter = objectTransform.position;
            Vector3 offsetDirection = (viewpoint - objectCenter).normalized;
            // Sphere of radius 0.4 cast from the object outward with no distance limit; the
            // candidate whose direction meets fewer colliders is chosen.
            RaycastHit[] hits = Physics.SphereCastAll(objectCenter, 0.4f, offsetDirection);
            if (hits.Length < leastObjectsHit)
            {
                leastObjectsHit = hits.Length;
                bestViewpoint = viewpoint;
            }
        }


        //Move camera
        MoveToPoint(bestViewpoint, Quaternion.LookRotation((objectTransform.position - bestViewpoint).normalized, Vector3.up));
    }

    //Move camera to point, then look at rotation
    public void MoveToPoint(Vector3 point, Quaternion rotation)
    {
        // Speed multiplier 1 keeps the angle-based duration unchanged.
        MoveToPoint(point, rotation, 1.0f);
    }

    public void MoveToPoint(Vector3 point, Quaternion rotation, float speedMultiplier)
    {
        //If already at point, only rotate
        if (transform.position == point)
        {
			//Keep up direction if already there (fix heart model)
			Vector3 lookAtPoint = (rotation * Vector3.forward) + transform.position;
            // Already in place, so only the view turns. The finish callback and LOD update below
            // run at once, while the look animation is still playing.
            LookAtPoint(lookAtPoint);

            MoveAnimationFinished();
        }
        else
        {
			//Cancel LookAt animation
			StopAllCoroutines();
			// Stops any pan, look or move coroutine first, so only one animation drives the
			// transform at a time.
			StartCoroutine(MoveToPointAnimation(point, rotation, speedMultiplier));
        }
    }

    IEnumerator MoveToPointAnimation(Vector3 point, Quaternion rotation, float speedMultiplier)
    {
        // Instead of a straight line, the camera orbits a pivot on the world Y axis, blending
        // radius, look target and up vector along the way.
        Vector3 animationStartPosition = transform.position;
        Quaternion animationStartRotation = transform.rotation;

        Vector3 animationEndPosition = point;
        Quaternion animationEndRotation = rotation;
			
		if (animationEndPosition.x == 0 && animationEndPosition.z == 0) //prevent rotating around (0, ydiff, 0)
		{
			// The nudged position is also where the camera finally ends up.
			animationEndPosition += new Vector3 (0, 0, 0.1f);
		}
		else if (animationEndPosition.x == 0) //rotating on straight axis (0, y, z)
		{
			animationEndPosition += new Vector3 (0.0001f, 0, 0); //move slightly off axis
		}

        //Rotate
        Vector3 endPointAtStartY = new Vector3(animationEndPosition.x, animationStartPosition.y, animationEndPosition.z);
        Vector3 startPointAtCenter = new Vector3(0, animationStartPosition.y, 0);

        float distanceToCenter1 = Vector3.Distance(animationStartPosition, startPointAtCenter);
        float distanceToCenter2 = Vector3.Distance(endPointAtStartY, startPointAtCenter);
        // Splits the height change by how far the start lies from the Y axis. Example: start 2
        // units out at y=1, end 1 unit out at y=4: 3 * 2/(2+1) = 2, so the pivot sits at y=3.
        float centerPointY = ((animationEndPosition.y - animationStartPosition.y) * (distanceToCenter1 / (distanceToCenter1 + distanceToCenter2)));

            Vector3 animationRotationPoint = new Vector3(0, animationStartPosition.y + centerPointY, 0);

        Vector3 vectorToStartPoint = (animationRotationPoint - animationStartPosition).normalized;
        Vector3 vectorToEndPoint = (animationRotationPoint - animationEndPosition).normalized;
        // The axis is perpendicular to both pivot directions, so rotating about it carries the
        // start direction onto the end direction.
        Vector3 animationRotationAxis = Vector3.Cross(vectorToStartPoint, vectorToEndPoint);

        // Total sweep in degrees (0 to 180); the duration and each frame's rotation come from it.
        float animationRotationAngle = AngleBetweenPoints(animationRotationPoint, animationStartPosition, animationEndPosition);

        // The radii differ in general; blending them each frame makes the path a spiral rather
        // than a circle.
        float animationRotationStartRadius = Vector3.Distance(animationStartPosition, animationRotationPoint);
        float animationRotationEndRadius = Vector3.Distance(animationEndPosition, animationRotationPoint);

        //Move camera look-at slightly when turning around radius (fix heart model)
        float distanceToPoint = Vector3.Distance(transform.position, point) / 2.0f;
        Vector3 animationRotationTargetPoint = transform.position + (transform.forward * distanceToPoint);
        Vector3 targetStartPosition = animationRotationTargetPoint;
        // Look target starts half the straight-line distance ahead of the current view and blends
        // to the same distance ahead of the final view.
        Vector3 targetEndPosition = animationEndPosition + (animationEndRotation * Vector3.forward * distanceToPoint);

        Vector3 animationUpVector = Vector3.zero;
        Vector3 animationStartUpVector = animationStartRotation * Vector3.up;
        Vector3 animationEndUpVector = animationEndRotation * Vector3.up;
			
        // Above 120 degrees, the up vector is routed through world up at the halfway point, so the
        // blended up never approaches zero length, as a direct lerp between nearly opposite
        // vectors would.
        float animationUpVectorAngleDifference = Vector3.Angle(animationStartUpVector, animationEndUpVector);


        //Calculate duration and other variables
        float animationTime = 0.0f;
        float animationPreviousTime = 0.0f;
			
        // Example: 90 degrees gives 1.0, which is raised to 1.5 seconds; 180 gives 2.0. The speed
        // multiplier then scales it, so values above 1 slow the move.
        float animationDuration = (animationRotationAngle / 180) * 2; //Duration based on angle to be travelled (180 = longest distance)
        if (animationDuration < 1.5f) //clamp duration
            animationDuration = 1.5f;

        animationDuration *= speedMultiplier;

        animationActive = true;
        while (animationTime < 1.0f)
        {
            // Normalised progress; it can pass 1 on the last frame, and SmoothStep holds the eased
            // value at 1.
            animationTime += Time.deltaTime * (1.0f / animationDuration);

            float smoothStep = Mathf.SmoothStep(0.0f, 1.0f, animationTime);

            //Animate Rotation
            Vector3 v = (transform.position - animationRotationPoint).normalized;
            var distance = Mathf.Lerp(animationRotationStartRadius, animationRotationEndRadius, smoothStep);
            // Radius is reset along the current direction before rotating, so the orbit and the
            // radius blend don't build on each other's error.
            transform.position = animationRotationPoint + v * distance;
            // Rotates only by the eased progress gained since last frame; the increments add up to
            // exactly the full sweep. animationPreviousTime holds the previous eased value.
            transform.RotateAround(animationRotationPoint, animationRotationAxis, animationRotationAngle * (smoothStep - animationPreviousTime));


            //Animate LookAt
            animationRotationTargetPoint = Vector3.Lerp(targetStartPosition, targetEndPosition, smoothStep);
			if (animationUpVectorAngleDifference > 120)
            {
                if (smoothStep < 0.5f)
                {
					animationUpVector = Vector3.Lerp(animationStartUpVector, Vector3.up, smoothStep * 2);
                }
                else
                {
					animationUpVector = Vector3.Lerp(Vector3.up, animationEndUpVector, (smoothStep-0.5f) * 2);
                }
            }
            else
            {
				animationUpVector = Vector3.Lerp(animationStartUpVector, animationEndUpVector, smoothStep);
            }

			transform.LookAt(animationRotationTargetPoint, animationUpVector);


            animationPreviousTime = smoothStep;

            yield return null;
        }

        animationActive = false;

        // Snaps to the exact end pose to remove frame-step error, then sets the pivot before
        // running the finish hooks.
        transform.position = animationEndPosition;
        transform.rotation = animationEndRotation;

        SetRotationPoint();
        MoveAnimationFinished();
    }

    void MoveAnimationFinished()
    {
		// LOD is refreshed after every move; the callback runs at most once per assignment.
		AnatomyController.controller.UpdateLOD();

        if (animationFinishedAction != null)
        {
            animationFinishedAction();
            animationFinishedAction = null;
        }
    }

    /// <summary>
    /// Instant placement with Euler angles in degrees; no animation, LOD update or callback.
    /// </summary>
    public void SetPosition(Vector3 position, Vector3 rotation)
    {
        transform.position = position;
        transform.rotation = Quaternion.Euler(rotation);
        SetRotationPoint();
    }

    void SetRotationPoint()
    {
        // Pivot search falls back in order: thin ray, short sphere cast, then the world planes x=0
        // or z=0.
        Ray ray = new Ray(transform.position, transform.forward);
        RaycastHit hit;

        //Try to hit near object
        if (Physics.Raycast(ray, out hit))
        {
            rotationPoint = hit.point;
        }
        else
        {
            //Cast sphere ahead
            if (Physics.SphereCast(transform.position, 0.1f, transform.forward, out hit, 10.0f))
            {
                rotationPoint = hit.point;
            }
            else
            {
                //Find where either Z or X = 0 and is closer to midline
                Plane zPlane = new Plane(Vector3.forward, Vector3.zero);
                float zRayDistance;

                Plane xPlane = new Plane(Vector3.right, Vector3.zero);
                float xRayDistance;

                // Plane.Raycast returns false when the ray is parallel to the plane or points away
                // from it, leaving that point at zero.
                bool zIsOnPlane = zPlane.Raycast(ray, out zRayDistance);
                bool xIsOnPlane = xPlane.Raycast(ray, out xRayDistance);

                Vector3 zIsZeroPoint = Vector3.zero;
                Vector3 xIsZeroPoint = Vector3.zero;
                
                if (zIsOnPlane)
                {
                    zIsZeroPoint = ray.GetPoint(zRayDistance);
                }
                if (xIsOnPlane)
                {
                    xIsZeroPoint = ray.GetPoint(xRayDistance);
                }

                // Example: camera at (1,1,-5) looking along +Z meets z=0 at (1,1,0); |x| = 1 is
                // within 3, so that point is used. Otherwise the x=0 crossing is used, which is
                // the origin if that plane was missed too.
                if (zIsOnPlane && Mathf.Abs(zIsZeroPoint.x) <= 3)
                {
                    rotationPoint = zIsZeroPoint;
                }
                else
                {
                    rotationPoint = xIsZeroPoint;
                }
            }
        }
    }

    //Checks if objectTransform can be seen from given direction
    bool CheckObjectViewPoint(Transform objectTransform, Vector3 direction)
    {
        // True only if every collider hit within 10 units of the object, in the given direction,
        // is the object itself; it is also true when nothing is hit.
        bool objectIsVisible = true;

        RaycastHit[] hits = Physics.RaycastAll(objectTransform.position, direction, 10.0f);
        foreach (RaycastHit hit in hits)
        {
            if (hit.transform != objectTransform)
            {
                objectIsVisible = false;
            }
        }

        return objectIsVisible;
    }

    //Animate "Pan" camera to face point directly
    public void PanToPoint(Vector3 point)
    {
        // Cancels other camera animations before starting; the pan moves the camera sideways
        // without changing its rotation.
        StopAllCoroutines();
        StartCoroutine("PanToPointAnimation", point);
    }

    IEnumerator PanToPointAnimation(Vector3 point)
    {
        animationActive = true;

        Vector3 vectorToTarget = (point - controller.transform.position).normalized;
        float distanceToTarget = Vector3.Distance(point, controller.transform.position);

        float angle = Vector3.Angle(controller.transform.forward, vectorToTarget); //angle between camera direction and object
        // Splits the offset to the point into parts along and across the view. Example: a point 5
        // away at 30 degrees gives 4.33 ahead and 2.5 across; the camera slides 2.5 so the point
        // ends straight ahead.
        float adjacentLength = Mathf.Cos(angle * Mathf.Deg2Rad) * distanceToTarget;
        float oppositeLength = Mathf.Sin(angle * Mathf.Deg2Rad) * distanceToTarget;

        Vector3 pointInFrontOfCamera = controller.transform.position + controller.transform.forward * adjacentLength;

        Vector3 toTarget = (point - pointInFrontOfCamera).normalized;
        Vector3 startPoint = controller.transform.position;

        Vector3 endPoint = startPoint + toTarget * oppositeLength;
        if (AppController.phone) //Move up to see better on smaller screen, out of way of pane
        {
            // On phones the end point is lifted 0.1 along the camera's up axis.
            endPoint += controller.transform.up * 0.1f;
        }


        //Animate
        float animationTime = 0.0f;
        // Fixed duration in seconds, whatever the distance.
        float animationDuration = 0.6f;

        float step = 0f;
        while (animationTime < 1.0f)
        {
            animationTime += Time.deltaTime * (1.0f / animationDuration);

            step = Mathf.SmoothStep(0.0f, 1.0f, animationTime);
            transform.position = Vector3.Lerp(startPoint, endPoint, step);

            yield return null;
        }

        animationActive = false;

        SetRotationPoint();
    }
    #endregion

    #region Helpers
    public bool CheckObjectsAreVisible(List<AnatomyObject> objects)
    {
        // Sphere of radius 1.5 cast 6 units forward from the camera; if nothing is hit, the result
        // is false.
        RaycastHit[] originHits = Physics.SphereCastAll(transform.position, 1.5f, transform.forward, 6.0f);
        if (originHits.Length == 0)
        {
            return false;
        }

        bool objectViewable = false;
        // True as soon as any listed object's transform is among the hits; an empty list gives
        // false.
        foreach(AnatomyObject objectView in objects)
        {
            foreach(RaycastHit hit in originHits)
            {
                if (objectView.transform == hit.transform)
                {
                    objectViewable = true;
                    break;
                }
            }

            if (objectViewable)
                break;
        }

        return objectViewable;
    }

    public void MoveCameraToObjects(List<AnatomyObject> objects)
    {
        MoveCameraToObjects(objects, string.Empty);
    }

    //Move camera to point based on viewpoint (front or back)
    public void MoveCameraToObjects(List<AnatomyObject> objects, string viewpoint)
    {
        // An empty list returns early, which also avoids dividing by zero when averaging below.
        if (objects.Count == 0)
            return;

        // Tracks the combined vertical and horizontal span of all bounds. The maxima start at 0
        // and the minima at 1000.
        float maxHeight = 0;
        float minHeight = 1000;

        float minWidth = 1000;
        float maxWidth = 0;

        Vector3 middlePoint = Vector3.zero;

        foreach (AnatomyObject anatomyObject in objects)
        {
            float height = anatomyObject.boundsCenter.y + anatomyObject.boundsExtents.y;
            float lowestPoint = anatomyObject.boundsCenter.y - anatomyObject.boundsExtents.y;

            if (height > maxHeight)
            {
                maxHeight = height;
            }
            if (lowestPoint < minHeight)
            {
                minHeight = lowestPoint;
            }



            float leftPoint = anatomyObject.boundsCenter.x - anatomyObject.boundsExtents.x;
            float rightPoint = anatomyObject.boundsCenter.x + anatomyObject.boundsExtents.x;

            if (rightPoint > maxWidth)
            {
                maxWidth = rightPoint;
            }
            if (leftPoint < minWidth)
            {
                minWidth = leftPoint;
            }



            middlePoint += anatomyObject.boundsCenter;
        }

        //Take average of all objects middle points
        middlePoint /= objects.Count;

        //Find middle point of system height
        middlePoint.y = minHeight + ((maxHeight - minHeight) / 2);

        //Calculate extent from minHeight
        float heightExtent = (maxHeight - minHeight);

        // X and Z of middlePoint remain the average of the bounds centres; only Y is replaced by
        // the middle of the combined span.
        float widthExtent = Mathf.Abs(maxWidth - minWidth); //use width as extent to eliminate gut/brain squish

        float zExtent = 0;
        // Camera distance is the larger of width and height, at least 1, doubled on phones.
        // Example: width 0.6 and height 1.8 give 1.8, which is 3.6 on a phone.
        if (widthExtent >= heightExtent)
            zExtent = widthExtent;
        else
            zExtent = heightExtent;


        if (zExtent < 1)
            zExtent = 1;


        if (AppController.phone)
            zExtent *= 2;


        //Calculate rotations and points
        Quaternion frontRotation = Quaternion.LookRotation(Vector3.back, Vector3.up);
        // The front view looks toward -Z, so frontPoint sits at +Z from the middle; the back view
        // mirrors it at -Z looking toward +Z.
        Vector3 frontPoint = middlePoint - ((frontRotation * Vector3.forward) * zExtent);

        Quaternion backRotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
        Vector3 backPoint = middlePoint - ((backRotation * Vector3.forward) * zExtent);


        // "front" and "back" force a side; any other string picks the nearer point, and a tie goes
        // to back.
        if (viewpoint == "front")
        {
            MoveToPoint(frontPoint, frontRotation);
        }
        else if (viewpoint == "back")
        {
            MoveToPoint(backPoint, backRotation);
        }
        else
        {
            if (Vector3.Distance(transform.position, frontPoint) < Vector3.Distance(transform.position, backPoint))
            {
                MoveToPoint(frontPoint, frontRotation);
            }
            else
            {
                MoveToPoint(backPoint, backRotation);
            }
        }
    }


    //Helpers

    float AngleBetweenPoints(Vector3 center, Vector3 p1, Vector3 p2)
    {
        Vector3 dirP1 = (center - p1).normalized;
        Vector3 dirP2 = (center - p2).normalized;

        // Angle at center between the directions to both points, in degrees from 0 to 180.
        return (Mathf.Acos(Vector3.Dot(dirP1, dirP2))) * Mathf.Rad2Deg;
    }


    //Animate camera rotating to face certain point
    public void LookAtPoint(Vector3 point)
    {
        // Cancels other camera animations, so the look can interrupt a pan or move.
        StopAllCoroutines();
        StartCoroutine("LookAtPointAnimation", point);
    }



    IEnumerator LookAtPointAnimation(Vector3 point)
    {
        //Calculate distance/angle
        animationActive = true;

        Vector3 initialVector = transform.forward;
        Vector3 vectorToObject = (point - transform.position).normalized;

        float angle = Vector3.Angle(initialVector, vectorToObject);

        Quaternion initialRotation = transform.rotation;
        Quaternion rotationToObject = Quaternion.LookRotation(vectorToObject, Vector3.up);

        //Animate Camera
        float animationTime = 0.0f;
        // Example: 90 degrees gives 2.0 seconds, while 20 degrees gives 0.44, which is raised to
        // 0.6. Only the rotation changes, blended toward a view with world up.
        float animationDuration = Mathf.Clamp(angle * (1.0f / 45.0f), 0.6f, 2.0f); //determined by distance

        float step = 0f;
        while (animationTime < 1.0f)
        {
            animationTime += Time.deltaTime * (1.0f / animationDuration);

            step = Mathf.SmoothStep(0.0f, 1.0f, animationTime);
            transform.rotation = Quaternion.Lerp(initialRotation, rotationToObject, step);

            yield return null;
        }

        animationActive = false;
    }
    #endregion

	#region Screen
	public static void SetCameraViewportRect(Rect rect)
	{
		// Camera.allCameras lists enabled cameras only; those named with "Background" keep their
		// full rect.
		Camera[] cameras = Camera.allCameras;
		foreach (Camera camera in cameras)
		{
            if (camera.name.Contains("Background"))
            {
                continue;
            }

			camera.rect = rect;
		}
	}

	public static void SetCameraFOV(float fov)
	{
		Camera[] cameras = Camera.allCameras;
		foreach (Camera camera in cameras)
		{
            if (camera.name.Contains("Background"))
            {
                continue;
            }

			// On tablets this loop changes nothing.
			if (AppController.phone)
			{
				camera.fieldOfView = fov;
			}
		}
	}
	#endregion

	#region Delegates
	/// <summary>
	/// Callback with no arguments and no result, run once when a MoveToPoint animation finishes.
	/// </summary>
	public delegate void AnimationFinishedAction();
	#endregion
}
