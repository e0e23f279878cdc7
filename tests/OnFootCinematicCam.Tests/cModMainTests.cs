using System;
using System.IO;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

using OnFootCinematicCam;

// The stand-in world is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OnFootCinematicCam.Tests
{
    /// <summary>
    /// Drives cModMain as the script host does: a stand-in world laid out, ticks and keys raised.
    /// </summary>
    public class cModMainTests
    {
        StringWriter swNotifications = new StringWriter();
        /// <summary>
        /// Path of this test's ini copy, read back by the speed test to check what the script
        /// saved.
        /// </summary>
        string strIniFile;

        /// <summary>
        /// Lays out a folder like the game's from the shipped ini, with its speed replaced where
        /// one is given, and creates the script in it.
        /// </summary>
        cModMain StartScript(int iSpeed = 75)
        {
            // The copy goes under game, and the speed test finds the script's save there rather
            // than in the shipped file.
            string strFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game");
            Directory.CreateDirectory(Path.Combine(strFolder, "scripts"));
            strIniFile = Path.Combine(strFolder, "scripts", "OnFootCinematicCam.ini");
            string strShipped = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", "OnFootCinematicCam.ini"));
            // The default 75 leaves the text unchanged; other speeds need the shipped line to read
            // exactly Speed=75.
            File.WriteAllText(strIniFile, strShipped.Replace("Speed=75", "Speed=" + iSpeed));
            Directory.SetCurrentDirectory(strFolder);

            // Static state from an earlier test is reset before the script is created, so it
            // starts with an empty world, the gameplay camera and normal time.
            World.Entities.Clear();
            World.RenderingCamera = null;
            Game.GameTime = 0;
            Game.TimeScale = 1.0F;
            Game.Player = new Player();
            // Tests start in melee combat; the let-go test turns it off while it changes the
            // target.
            Game.Player.Character.IsInMeleeCombat = true;
            Console.SetOut(swNotifications);

            return new cModMain();
        }

        static Ped AddPed(float fRight, float fAhead)
        {
            Ped pdPed = new Ped(new Vector3(fRight, fAhead, 0.0F));
            World.Entities.Add(pdPed);
            return pdPed;
        }

        static void Tick(cModMain mmScript, int iMilliseconds, params GTA.Control[] controls)
        {
            Game.JustPressedControls.AddRange(controls);
            Game.GameTime += iMilliseconds;
            mmScript.RaiseTick();
        }

        static void Attack(cModMain mmScript)
        {
            Tick(mmScript, 16, GTA.Control.MeleeAttackLight);
        }

        [Theory]
        [InlineData(50, "Cinematic Speed: 50%")]
        [InlineData(60, "Cinematic Speed: 75%")]
        public void StartShowsTheIniSpeedOrFallsBackTo75(int iSpeed, string strExpected)
        {
            // 60 is expected to be refused as a speed, leaving the 75 fallback as the only
            // notification.
            StartScript(iSpeed);

            Assert.Equal(strExpected, swNotifications.ToString().Trim());
        }

        [Fact]
        public void ActivationKeyTogglesTheKillCameraButNotDuringAShot()
        {
            cModMain mmScript = StartScript();
            Game.Player.Target = AddPed(0.0F, 1.5F);

            // The first F11 switches the camera off, so this attack must leave the gameplay
            // camera.
            mmScript.RaiseKeyUp(Keys.F11);
            Attack(mmScript);
            Assert.Null(World.RenderingCamera);

            mmScript.RaiseKeyUp(Keys.F11);
            Attack(mmScript);
            Assert.NotNull(World.RenderingCamera);

            // Pressed during the shot, this F11 must print nothing, so the last two notices stay
            // OFF then ON.
            mmScript.RaiseKeyUp(Keys.F11);
            Assert.EndsWith("Melee Cam: OFF" + Environment.NewLine + "Melee Cam: ON", swNotifications.ToString().Trim());
        }

        [Fact]
        public void TargetedAttackStartsASlowedShotOnTheTarget()
        {
            cModMain mmScript = StartScript();
            Ped pdTarget = AddPed(0.0F, 1.5F);
            Game.Player.Target = pdTarget;

            Attack(mmScript);

            Assert.Same(mmScript.camCinematicWorldCamera, World.RenderingCamera);
            Assert.Same(pdTarget, World.RenderingCamera.PointAtEntity);
            // A targeted shot expects a 30 field of view and time slowed to the 75% speed.
            Assert.Equal(30.0F, World.RenderingCamera.FieldOfView);
            Assert.Equal(0.75F, Game.TimeScale);
        }

        [Fact]
        public void TargetLetGoOfBeforeTheAttackGivesTheFreeAimShot()
        {
            cModMain mmScript = StartScript();
            Ped pdPed = AddPed(0.0F, 1.5F);
            Game.Player.Character.IsInMeleeCombat = false;
            Game.Player.Target = pdPed;
            // The target is seen on a tick outside melee combat, then dropped before the attack.
            Tick(mmScript, 16);
            Game.Player.Target = null;
            Tick(mmScript, 16);
            Game.Player.Character.IsInMeleeCombat = true;

            Attack(mmScript);

            Assert.Same(pdPed, World.RenderingCamera.PointAtEntity);
        }

        [Fact]
        public void FreeAimAttackStartsAShotOnThePedBothRaysHit()
        {
            cModMain mmScript = StartScript();
            Ped pdPed = AddPed(0.0F, 2.5F);

            Attack(mmScript);

            Assert.Same(pdPed, World.RenderingCamera.PointAtEntity);
        }

        [Fact]
        public void PedThatOnlyOneRayHitsOrThatIsGoneStartsNoShot()
        {
            cModMain mmScript = StartScript();
            Ped pdGone = AddPed(0.0F, 2.5F);
            Tick(mmScript, 16);
            // The ped seen on the first tick is removed before the attack, and the new one sits
            // 0.3 to the left, off the straight-ahead line.
            World.Entities.Remove(pdGone);
            AddPed(-0.3F, 1.5F);

            Attack(mmScript);

            Assert.Null(World.RenderingCamera);
        }

        [Fact]
        public void BlockedLineOfSightPutsTheCameraOnThePlayersOtherSide()
        {
            cModMain mmScript = StartScript();
            Game.Player.Target = AddPed(0.0F, 1.5F);
            // A wall just to the right of the target; every shot is expected to place the camera
            // at negative X, left of the player.
            World.Entities.Add(new Entity(new Vector3(0.35F, 1.5F, 0.0F), new Model("Wall")));

            // The side is drawn at random, so several shots are taken.
            for (int i = 0; i < 8; i++)
            {
                Attack(mmScript);
                Assert.True(World.RenderingCamera.Position.X < 0.0F);
                // 4000 ms outlasts a shot, whose 2500 ms at 0.75 take about 3333 ms, so each pass
                // starts a fresh one.
                Tick(mmScript, 4000);
            }
        }

        [Fact]
        public void ShotEndsAfterItsScaledTime()
        {
            cModMain mmScript = StartScript();
            Game.Player.Target = AddPed(0.0F, 1.5F);
            Attack(mmScript);

            // 16 + 3300 ms at 0.75 is 2487 ms of the 2500 ms shot.
            Tick(mmScript, 3300);
            Assert.NotNull(World.RenderingCamera);

            // 20 ms more makes 3336 ms, or 2502 at 0.75, past the 2500 ms end, and the time scale
            // returns to 1.
            Tick(mmScript, 20);
            Assert.Null(World.RenderingCamera);
            Assert.Equal(1.0F, Game.TimeScale);
        }

        [Fact]
        public void PadChangesTheSpeedDuringAShotAndSavesIt()
        {
            cModMain mmScript = StartScript();
            // Outside a shot, the pad must not change the speed.
            Tick(mmScript, 16, GTA.Control.ScriptPadLeft);
            Assert.DoesNotContain("50%", swNotifications.ToString());

            Game.Player.Target = AddPed(0.0F, 1.5F);
            Attack(mmScript);
            // During the shot, one pad press drops 75 to 50, sets the time scale to 0.5 and writes
            // 50 to the SPEED section.
            Tick(mmScript, 16, GTA.Control.ScriptPadLeft);

            Assert.EndsWith("Cinematic Speed: 50%", swNotifications.ToString().Trim());
            Assert.Equal(0.5F, Game.TimeScale);
            Assert.Equal(50, ScriptSettings.Load(strIniFile).GetValue("SPEED", "Speed", 0));
        }

        [Theory]
        [InlineData(10, GTA.Control.ScriptPadLeft, "Cinematic Speed: 10%")]
        [InlineData(100, GTA.Control.ScriptPadRight, "Cinematic Speed: 100%")]
        public void SpeedStopsAtBothEnds(int iSpeed, GTA.Control control, string strExpected)
        {
            cModMain mmScript = StartScript(iSpeed);
            Game.Player.Target = AddPed(0.0F, 1.5F);
            Attack(mmScript);

            // At 10 pressing left or at 100 pressing right, the last notice must still show the
            // same speed.
            Tick(mmScript, 16, control);

            Assert.EndsWith(strExpected, swNotifications.ToString().Trim());
        }
    }
}
