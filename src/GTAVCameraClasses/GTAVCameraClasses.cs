/*
 * Holds the state of one scripted camera shot: a type name, a position and target, a countdown, a
 * per-second move vector, field of view and time scale. Initialise loads a shot's values and
 * re-arms expiry. SetupWorldCamera copies the stored position and field of view onto a game camera
 * aimed at a ped. Each Update call counts the shot down, raises CameraExpired once and moves the
 * height for the two pan types. The CameraExpiredEvent delegate declared after the namespace is
 * the signature that listeners attach with.
 */
using System;

using GTA;
using GTA.Math;

namespace GTAVCameraClasses
{
    #region General Classes 

    public class cCinematicCamera
    {
        Camera camCinematicCam;
     
        string strCameraType;

        /// <summary>
        /// Remaining shot time in milliseconds, counted down by Update; it keeps falling below zero
        /// once expired.
        /// </summary>
        int iCameraExpiryTime;
        /// <summary>
        /// Guards the expiry event so it fires once per Initialise call.
        /// </summary>
        Boolean bCameraExpired;

        Vector3 v3CamPosition;
        Vector3 v3CamRotation;

        float fTimeScale;
        float fPanAngle;

        Vector3 v3Camtarget;

        Vehicle vhCamTarget;
        Ped pdCamTarget;
        Bone bnBoneTarget;

        /// <summary>
        /// Movement per second; only its Z part is read, by the pan types in Update.
        /// </summary>
        Vector3 v3MoveDistanceXYZ;

        float fCamActiveTime;

        Boolean bCameraEaseInOut;

        float fZoomStart;
        float fZoomRange;
        
        float fFieldOfView;
        float fNearClip;
        float fFarClip;

        float fNearDOF;
        float fFarDOF;
        float fDOFStrength;
        float fDOFPlanes;
        Boolean bShallowDOF;

        float fMotionBlurStrength;
        public event CameraExpiredEvent CameraExpired;

        public cCinematicCamera(string cameraType)
        {
            strCameraType = cameraType;
        }

        /// <summary>
        /// Overwrites every shot value except the type; clearing bCameraExpired here lets a reused
        /// instance raise CameraExpired again.
        /// </summary>
        public void Initialise(Vector3 position, Vector3 target, int cameraTime, Vector3 moveDistance, Boolean easeInOut, float fov, float timeScale)
        {
            v3CamPosition = position;
            v3Camtarget = target;
            iCameraExpiryTime = cameraTime;
            bCameraExpired = false;
            v3MoveDistanceXYZ = moveDistance;
            bCameraEaseInOut = easeInOut;
            fFieldOfView = fov;
            fTimeScale = timeScale;
        }

        public void SetupWorldCamera(Camera worldcamera, Ped camTarget)
        {
            worldcamera.Position = v3CamPosition;
            worldcamera.PointAt(camTarget);
            worldcamera.FieldOfView = fFieldOfView;
        }

        public void Update(int elapsedGameTime)
        {
            // Converts milliseconds to seconds so move distances are per second: 500 ms gives 0.5.
            float fFrameTime = elapsedGameTime / 1000.0F;

            // Dividing by the time scale drains the countdown faster in slow motion: at 0.5, an
            // elapsed 20 ms removes 40.
            iCameraExpiryTime -= (int)(elapsedGameTime / fTimeScale);

            //check for cam expiry, raised once a shot
            if(iCameraExpiryTime <= 0 && bCameraExpired == false)
            {
                bCameraExpired = true;
                //raise event, if anyone listens
                CameraExpired?.Invoke();
            }

            switch (strCameraType)
            {
                case "PanZoom":
                    break;
                case "RisingPan":

                    // Linear height change only when easing is off: a Z distance of 2 over 500 ms
                    // moves the camera 1.0; a negative Z lowers it.
                    if (bCameraEaseInOut == false)
                        v3CamPosition.Z += (v3MoveDistanceXYZ.Z * fFrameTime);

                    break;
                case "FallingPan":

                    if(bCameraEaseInOut == false)
                        v3CamPosition.Z += (v3MoveDistanceXYZ.Z * fFrameTime);

                    break;
                case "Track":
                    break;
                case "Swing":
                    break;
                case "Close":
                    break;
                case "Head":
                    break;
                case "Melee":
                    break;
                default:
                    break;
            }
        }
        #region Properties

        public string CameraType
        {
            get
            {
                return strCameraType;
            }
        }

        public int CameraExpiryTime
        {
            get
            {
                return iCameraExpiryTime;
            }
        }


        public Vector3 CameraPosition
        {
            get
            {
                return v3CamPosition;
            }
            set
            {
                v3CamPosition = value;
            }
        }

        public Vector3 CameraRotation
        {
            get
            {
                return v3CamRotation;
            }
            set
            {
                v3CamRotation = value;
            }
        }
        #endregion
    }
    #endregion
}

public delegate void CameraExpiredEvent();
