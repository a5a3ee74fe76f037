/*
 * Orbits the camera around a target found by the "Respawn" tag. In each frame, unless cameraFix is
 * set, tilt or joystick axes give yaw and pitch angles, and SetRotation eases the camera toward
 * the starting offset rotated by them. Two-finger pinches change the field of view whether or not
 * the camera is held. The camera is switched off in the level-select and ad states, and
 * InitGamePlay holds it still for two seconds after placing it.
 */
using System;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class CameraController : MahjongObject
{
    [SerializeField]
    [Range(-25f, +25f)]
    private float cameraAngleX;

    [SerializeField]
    [Range(-25f, 25f)]
    private float cameraAngleY;

    [SerializeField]
    [Range(-2f, +2f)]
    private float CamTargetPosOffsetX;

    [SerializeField]
    [Range(-2f, +2f)]
    private float CamTargetPosOffsetY;
    [SerializeField]
    [Range(30f, +65f)]
    private float FOV = 50f;

    public Transform CameraTarget;
    public Vector3 StartOffset = new Vector3(0.0f, 1f, -1f);
    public Vector2 DefaultCameraAngles = new Vector2(0.0f, 0.0f);
    public float RangeX = 25f;
    public float RangeY = 25f;
    public float LerpSpeed = 2f;
    public float minFOV = 30f;
    public float maxFOV = 65f;
    public float swipeSpeed = 0.2f;
    public float perspectiveZoomSpeed = 0.5f;

    public bool cameraFix = false;
    public bool useGyro = false;

    private Vector3 startPos;
    private Quaternion currentRotation = Quaternion.identity;
    private Camera cam;

    public static CameraController instance;
    private Vector3 defCamTargetPos;

    private void OnEnable()
    {
        GameManager.OnGameStateChange += GameManager_OnGameStateChange;
    }

    private void OnDisable()
    {
        GameManager.OnGameStateChange -= GameManager_OnGameStateChange;
    }

    /// <summary>
    /// Runs on every state change, so the camera comes back on in any state other than those two.
    /// </summary>
    private void GameManager_OnGameStateChange(GameManager.GameState gs)
    {
        if (gs == GameManager.GameState.LevelSelect || gs == GameManager.GameState.AdShowing)
        {
            GetComponent<Camera>().enabled = false;
        }
        else
        {
            GetComponent<Camera>().enabled = true;
        }

    }


    /// <summary>
    /// Turns off this script along with the camera, audio listener and GUILayer on the same object.
    /// </summary>
    public void Kill()
    {
        enabled = false;
        GetComponent<Camera>().enabled = false;
        GetComponent<AudioListener>().enabled = false;
        GetComponent<GUILayer>().enabled = false;
    }

    /// <summary>
    /// Start caches cam for SetFOV, and InitGamePlay finds the target and places the camera before
    /// the first Update.
    /// </summary>
    public override void Start()
    {
        base.Start();
        cam = GetComponent<Camera>();
        InitGamePlay();
        defCamTargetPos = CameraTarget.position;
    }

    private void InitCamPosition()
    {
        cameraFix = true;
        StartCoroutine(ReleaseCamera());

    }

    /// <summary>
    /// Resets the vertical angle, holds the camera for two seconds, then lets input move it again.
    /// </summary>
    System.Collections.IEnumerator ReleaseCamera()
    {
        cameraAngleY = -25;
        yield return new WaitForSeconds(2f);
        cameraFix = false;
    }

    /// <summary>
    /// startPos is taken after the camera is placed, so every later rotation swings this
    /// StartOffset around the target.
    /// </summary>
    public void InitGamePlay()
    {
        CameraTarget = GameObject.FindGameObjectWithTag("Respawn").transform;
        transform.position = CameraTarget.position + StartOffset;
        startPos = transform.position;
        InitCamPosition();
    }

    void OnGUI()
    {
    }
    void Update()
    {

        if (!cameraFix)
        {
            if (useGyro)
            {
                // Axis readings scaled by the ranges become degrees; e.g. a horizontal reading of
                // 0.5 with RangeX 25 gives a yaw of −12.5°. Pitch is then clamped to −30..20.
                cameraAngleX = -CrossPlatformInputManager.GetAxis("Horizontal_Tilt") * RangeX;
                cameraAngleY = CrossPlatformInputManager.GetAxis("Vertical_Tilt") * RangeY;
            }
            else
            {
                cameraAngleX = -CrossPlatformInputManager.GetAxis("Horizontal_Joy") * RangeX;
                cameraAngleY = CrossPlatformInputManager.GetAxis("Vertical_Joy") * RangeY;
            }
            cameraAngleY = Mathf.Clamp(cameraAngleY, -30, 20);


            // The first Euler angle turns about the X axis, so cameraAngleY tilts up and down and
            // cameraAngleX turns sideways.
            SetRotation(Quaternion.Euler(cameraAngleY,
                                         cameraAngleX,
                                         0f) );

        }
        PinchToZoom();
    }

    public void SetRotation(Quaternion rot)
    {
        // Rotates the starting offset around the target and eases toward it a fraction each
        // frame. The camera then always looks at the target.
        transform.position = Vector3.Lerp(transform.position, CameraTarget.position + rot * (startPos - CameraTarget.position), Time.deltaTime * LerpSpeed);
        transform.LookAt(CameraTarget);
    }

    public void CenterView()
    {
        currentRotation = Quaternion.Euler(DefaultCameraAngles.x,
                                    DefaultCameraAngles.y,
                                    0f) ;
    }

    public void SetFOV(float a)
    {
        // The stored FOV is kept clamped, so a pinch past a limit turns back at once.
        FOV = Mathf.Clamp(a, minFOV, maxFOV);
        cam.fieldOfView = FOV;
    }

    /// <summary>
    /// ReleaseCamera also clears the hold two seconds after InitCamPosition starts it.
    /// </summary>
    public void CameraFixPosition()
    {
        if (!cameraFix)
            cameraFix = true;
        else
            cameraFix = false;
    }

    /// <summary>
    /// Spreading the fingers makes the current distance larger, so difference is negative and FOV
    /// drops (zoom in); e.g. going from 200 to 240 pixels with speed 0.5 takes 50° down to 30°.
    /// </summary>
    private void PinchToZoom()
    {
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            float difference = prevMagnitude - currentMagnitude;
            FOV += difference * perspectiveZoomSpeed;
            SetFOV(FOV);
        }
    }
}
