/*
 * Checks cCinematicCamera shots built by one helper and driven by Update with elapsed
 * milliseconds. Each test reads CameraPosition, CameraExpiryTime or the CameraExpired event, and
 * expects the countdown to run at elapsed time divided by the time scale and the event to fire
 * once.
 */
using System;
using GTA;
using GTA.Math;
using Xunit;

using GTAVCameraClasses;

namespace OnFootCinematicCam.Tests
{
    public class cCinematicCameraTests
    {
        /// <summary>
        /// Every shot starts at (1, 2, 3), lasts 1000 ms and pans by 2 on Z with a 40 field of
        /// view; only easing and time scale vary.
        /// </summary>
        static cCinematicCamera NewShot(Boolean bEaseInOut, float fTimeScale)
        {
            cCinematicCamera ccShot = new cCinematicCamera("RisingPan");
            ccShot.Initialise(new Vector3(1.0F, 2.0F, 3.0F), new Vector3(0.0F, 0.0F, 0.0F), 1000, new Vector3(0.0F, 0.0F, 2.0F), bEaseInOut, 40.0F, fTimeScale);
            return ccShot;
        }

        [Fact]
        public void ShotSetsUpTheCameraCountsDownExpiresAndPans()
        {
            cCinematicCamera ccShot = NewShot(false, 1.0F);
            Camera camWorld = World.CreateCamera(new Vector3(0.0F, 0.0F, 0.0F), new Vector3(0.0F, 0.0F, 0.0F), 60.0F);
            Ped pdTarget = new Ped(new Vector3(0.0F, 0.0F, 0.0F));
            int iExpired = 0;
            ccShot.CameraExpired += () => iExpired++;

            ccShot.SetupWorldCamera(camWorld, pdTarget);
            ccShot.Update(500);

            // The world camera is expected to keep the start Z of 3 and the 40 field of view,
            // pointed at the target.
            Assert.Equal(3.0F, camWorld.Position.Z);
            Assert.Equal(40.0F, camWorld.FieldOfView);
            Assert.Same(pdTarget, camWorld.PointAtEntity);
            // Halfway, 500 of 1000 ms, the linear pan gives 3 + 2 × 0.5 = 4.
            Assert.Equal(4.0F, ccShot.CameraPosition.Z);
            Assert.Equal(500, ccShot.CameraExpiryTime);
            Assert.Equal(0, iExpired);

            ccShot.Update(500);
            Assert.Equal(1, iExpired);

            // An update past the end must not raise the event a second time.
            ccShot.Update(500);
            Assert.Equal(1, iExpired);
        }

        [Fact]
        public void EasedPanDoesNotMove()
        {
            cCinematicCamera ccShot = NewShot(true, 1.0F);

            ccShot.Update(500);

            // With easing, 500 ms in, the position is expected to stay at the start Z.
            Assert.Equal(3.0F, ccShot.CameraPosition.Z);
        }

        [Fact]
        public void TimeScaleBelowOneCountsDownFaster()
        {
            cCinematicCamera ccShot = NewShot(false, 0.5F);

            ccShot.Update(100);

            // At scale 0.5, 100 ms count as 200: 1000 − 200 = 800.
            Assert.Equal(800, ccShot.CameraExpiryTime);

            // Expires with no handler subscribed.
            ccShot.Update(400);
            // 400 ms more count as 800, reaching 0 exactly.
            Assert.Equal(0, ccShot.CameraExpiryTime);
        }
    }
}
