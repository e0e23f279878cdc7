/*
 * Turns on-foot melee hits into short slow-motion kill shots seen from a scripted camera. Each
 * tick measures elapsed game time and, while no shot runs, finds a target: a nearby ped the player
 * is aiming at, or else a ped struck by both of two short rays ahead of the player. A light melee
 * press calls DoMeleeAttack, which slows the game and has NewStealthKillCamera place the shared
 * world camera beside the player. Later ticks count the shot down, block player input and let the
 * pad change speed, which is saved to the ini file. The activation key switches the whole system
 * on and off between shots.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using Control = GTA.Control;

using GTAVCameraClasses;

namespace OnFootCinematicCam
{
    public class cModMain : Script
    {
        /// <summary>
        /// onTick derives the milliseconds since the previous tick from these.
        /// </summary>
        int iCurrentGameTime = 0;
        int iElapsedGameTime;
        int iLastGameTime = 0;

        System.Random modRandomNumber;

        /// <summary>
        /// Set by the targeting scan in onTick and read by DoMeleeAttack; cleared again when a shot
        /// ends.
        /// </summary>
        Boolean PlayerIsTargeting = false;
        Boolean PlayerIsInStealthMode = false;
        Boolean PlayerIsMeleeAttacking = false;
        /// <summary>
        /// True from a shot's start until UpdateKillCamTimer runs out; while set, the target scan,
        /// new shots and the on/off toggle are skipped.
        /// </summary>
        Boolean CinematicCameraIsActive = false;
        Boolean bFoundRayCastPed = false;

        Boolean DoStealthKills;
        Boolean DoTargetedKills;
        Boolean DoFreeKills;

        cCinematicCamera ccCinematic;
        /// <summary>
        /// One camera created at start-up and reused for every shot; it is shown only while
        /// World.RenderingCamera points at it.
        /// </summary>
        public Camera camCinematicWorldCamera;

        Ped pdTargetedPed;
        Ped pdRaycastPed;
        Ped pdPlayer;
        Player plPlayer;

        /// <summary>
        /// Selectable speeds, slowest first; iTimeScaleIndex picks one and the pad steps along the
        /// list.
        /// </summary>
        float[] fTimeScales = { 0.1F, 0.25F, 0.50F, 0.75F, 1.0F };
        int iTimeScaleIndex = 3;

        /// <summary>
        /// Milliseconds of shot left, reset to KillCamTimeLength at each shot's start.
        /// </summary>
        int KillCamTimer = 0;
        int KillCamTimeLength = 2500;

        float fTimeScale;

        Boolean IsCameraSystemOn = true;

        const string modSettingsFile = "scripts\\OnFootCinematicCam.ini";
        ScriptSettings ModSettings;

        Keys keyActivationKey;
        Boolean DrawDebugLines = false;

        /// <summary>
        /// Kept as fields so DrawLines can show the rays cast by the latest scan.
        /// </summary>
        Vector3 RayOrigin;
        Vector3 RayTargetLeft;
        Vector3 RayTargetRight;

        RaycastResult FoundRayTargetLeft;
        RaycastResult FoundRayTargetRight;

        UIContainer debugTextContainer = new UIContainer();
        UIText debugRayText = new UIText(string.Empty, new Point(0, 0), 0.4f);
        UIText debugRayPedText = new UIText(string.Empty, new Point(0, 20), 0.4f);


        /// <summary>
        /// Interval 0 asks for onTick on every frame; if the player's character changes later,
        /// onTick refreshes pdPlayer.
        /// </summary>
        public cModMain()
        {
            Tick += onTick;
            KeyUp += onKeyUp;

            Interval = 0;

            Initialise();

            plPlayer = Game.Player;
            pdPlayer = plPlayer.Character;
        }

        void Initialise()
        {
            int seed = (DateTime.Now.Hour + 12) * (DateTime.Now.Minute + 10) * (DateTime.Now.Second + 1) / DateTime.Today.Day;
            modRandomNumber = new Random(seed);

            // Placed at the origin with a 60 degree view; each shot overwrites its position, aim
            // and field of view.
            camCinematicWorldCamera = World.CreateCamera(new Vector3(0.0F, 0.0F, 0.0F), new Vector3(0.0F, 0.0F, 0.0F), 60.0F);

            Boolean FileLoadSuccess = true;

            try
            {
                ModSettings = ScriptSettings.Load(modSettingsFile);
            }
            catch (Exception)
            {
                FileLoadSuccess = false;
                throw;
            }

            if(FileLoadSuccess == true)
            {
                keyActivationKey = ModSettings.GetValue<System.Windows.Forms.Keys>("KEYS", "Key", System.Windows.Forms.Keys.F11);

                // The ini stores a percentage: 75 becomes 0.75, which matches the fourth entry, so
                // the loop stops with the index at 3.
                float iniSpeed = ModSettings.GetValue<int>("SPEED", "Speed", 75) / 100.0F;
                bool FoundSpeed = false;
                iTimeScaleIndex = 0;

                // Linear search; with no match the index ends at the array length, which is why it
                // is reset below.
                foreach (float s in fTimeScales)
                {
                    if (s == iniSpeed)
                    {
                        FoundSpeed = true;
                        break;
                    }

                    iTimeScaleIndex++;
                }

                if (!FoundSpeed) // speed not found in array default to 75%
                    iTimeScaleIndex = 3;
            }
            else
            {
                keyActivationKey = System.Windows.Forms.Keys.F11;

                iTimeScaleIndex = 3;
            }

            fTimeScale = fTimeScales[iTimeScaleIndex];

            debugTextContainer.Position = new Point(0, 50);
            debugTextContainer.Items.Add(debugRayText);
            debugTextContainer.Items.Add(debugRayPedText);
            UI.Notify("Cinematic Speed: " + (fTimeScale * 100).ToString() + "%");
        }

        void onTick(object sender, EventArgs e)
        {
            // Elapsed time is taken before the on/off check so iLastGameTime stays current while
            // the system is off, and switching it back on does not produce one huge elapsed value.
            iCurrentGameTime = Game.GameTime;
            iElapsedGameTime = iCurrentGameTime - iLastGameTime;
            iLastGameTime = iCurrentGameTime;

            if (IsCameraSystemOn == false)
                return;

            //check for player swtiching player model
            if (pdPlayer != Game.Player.Character)
            {
                pdPlayer = Game.Player.Character;
            }

            if (CinematicCameraIsActive == false && pdPlayer.IsOnFoot == true)
            {
                // Only peds within 2.0 units of the player can become targeted kills; the first
                // one the player is targeting wins.
                Ped[] NearbyPeds = World.GetNearbyPeds(pdPlayer, 2.0F);
                // Cleared each tick, with the targeting and ray flags, so a stale target from an
                // earlier frame cannot trigger a shot.
                pdTargetedPed = null;
                PlayerIsTargeting = false;
                bFoundRayCastPed = false;

                foreach (Ped _ped in NearbyPeds)
                {
                    if (Function.Call<Boolean>(Hash.IS_PLAYER_TARGETTING_ENTITY, plPlayer, _ped))
                    {
                        pdTargetedPed = _ped;
                        PlayerIsTargeting = true;
                        break;
                    }
                }

                if (pdTargetedPed == null) // free killing
                {
                    // Both rays start at the player, end 3.0 ahead and 0.15 to either side, and
                    // must hit the same entity, so the ped has to be squarely in front.
                    RayOrigin = pdPlayer.Position;
                    RayTargetLeft = pdPlayer.GetOffsetInWorldCoords(new Vector3(-0.15F, 3.0F, 0.0F));
                    RayTargetRight = pdPlayer.GetOffsetInWorldCoords(new Vector3(0.15F, 3.0F, 0.0F));

                    FoundRayTargetLeft = World.Raycast(RayOrigin, RayTargetLeft, IntersectOptions.Peds1, pdPlayer);
                    FoundRayTargetRight = World.Raycast(RayOrigin, RayTargetRight, IntersectOptions.Peds1, pdPlayer);

                    // When either ray misses, bFoundRayCastPed stays cleared from the start of
                    // this tick.
                    if (FoundRayTargetLeft.DitHitAnything == true && FoundRayTargetRight.DitHitAnything == true)
                    {
                        if (FoundRayTargetLeft.HitEntity == FoundRayTargetRight.HitEntity)
                        {
                            bFoundRayCastPed = true;
                            pdRaycastPed = (Ped)FoundRayTargetLeft.HitEntity;
                            debugRayPedText.Caption = "Ped: " + pdRaycastPed.Model.ToString();
                        }
                        else
                        {
                            bFoundRayCastPed = false;
                            pdRaycastPed = null;
                            debugRayPedText.Caption = "Ped: ???????";
                        }

                        debugRayText.Caption = "Found Something: " + FoundRayTargetLeft.HitEntity.Model.ToString() + " / " + FoundRayTargetRight.HitEntity.Model.ToString();
                    }
                    else
                    {
                        debugRayText.Caption = "Searching...";
                        debugRayPedText.Caption = "Ped: ???????";
                    }

                }
            }

            // The press is read even when the scan above was skipped, but DoMeleeAttack runs only
            // with no shot active, so a shot cannot restart itself.
            if (Game.IsControlJustPressed(2,GTA.Control.MeleeAttackLight))
            {
                if (CinematicCameraIsActive == false)
                {
                    DoMeleeAttack();
                }
            }

            if(CinematicCameraIsActive == true)
            {

                //check key press
                ProcessTimeScaleControls();

                UpdateKillCamTimer(iElapsedGameTime);

                // Input blocking applies only to the current frame, so it is repeated on every
                // tick of the shot.
                Game.DisableAllControlsThisFrame(2);

            }

            if(DrawDebugLines == true)
            {
                DrawLines();

                debugTextContainer.Draw();
            }
        }
        void DrawLines()
        {
            Function.Call(Hash.DRAW_LINE, RayOrigin.X, RayOrigin.Y, RayOrigin.Z, RayTargetLeft.X, RayTargetLeft.Y, RayTargetLeft.Z, 255, 255, 0, 255);
            Function.Call(Hash.DRAW_LINE, RayOrigin.X, RayOrigin.Y, RayOrigin.Z, RayTargetRight.X, RayTargetRight.Y, RayTargetRight.Z, 255, 255, 0, 255);
        }

        void onKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            
            // Toggling is refused mid-shot; with the system off onTick returns early and
            // UpdateKillCamTimer would no longer run.
            if (e.KeyCode == keyActivationKey)
            {
                if(CinematicCameraIsActive == false)
                {
                    IsCameraSystemOn = !IsCameraSystemOn;

                    if (IsCameraSystemOn)
                    {
                        UI.Notify("Melee Cam: ON");
                    }
                    else
                    {
                        UI.Notify("Melee Cam: OFF");
                    }
                }

            }
        }
        /// <summary>
        /// Reads stealth and melee state at the moment of the press. A targeted ped starts a shot
        /// whether or not the player is sneaking; without a target, the ped both rays agreed on is
        /// used. If the player is not in melee combat, no shot starts.
        /// </summary>
        void DoMeleeAttack()
        {
            PlayerIsInStealthMode = Function.Call<bool>(Hash.GET_PED_STEALTH_MOVEMENT, pdPlayer);
            PlayerIsMeleeAttacking = pdPlayer.IsInMeleeCombat;

            if (PlayerIsTargeting && PlayerIsMeleeAttacking && PlayerIsInStealthMode)
            {
                CinematicCameraIsActive = true;
                Game.TimeScale = fTimeScale;
                NewStealthKillCamera(pdTargetedPed);
            }
            else if (PlayerIsTargeting && PlayerIsMeleeAttacking && (PlayerIsInStealthMode == false))
            {
                CinematicCameraIsActive = true;
                Game.TimeScale = fTimeScale;
                NewStealthKillCamera(pdTargetedPed);
            }
            else if (PlayerIsMeleeAttacking && !PlayerIsTargeting && bFoundRayCastPed)
            {
                CinematicCameraIsActive = true;
                Game.TimeScale = fTimeScale;

                NewStealthKillCamera(pdRaycastPed);
            }
        }

        /// <summary>
        /// Left steps down the speed list and right steps up; pressing both in one frame steps down
        /// and back, saving twice.
        /// </summary>
        void ProcessTimeScaleControls()
        {
            // Slow down
            if (Game.IsControlJustPressed(2,Control.ScriptPadLeft) || Game.IsControlJustPressed(2, Control.PhoneLeft))
            {
                iTimeScaleIndex--;

                SetNewTimescale();
            }

            // Speed up
            if (Game.IsControlJustPressed(2,Control.ScriptPadRight) || Game.IsControlJustPressed(2, Control.PhoneRight))
            {
                iTimeScaleIndex++;

                SetNewTimescale();
            }

        }

        void SetNewTimescale()
        {

            //"clamp" index from jumping out of bounds
            iTimeScaleIndex = Math.Max(Math.Min(iTimeScaleIndex, fTimeScales.Length - 1), 0);

            fTimeScale = fTimeScales[iTimeScaleIndex];

            // Gives 75 for 0.75, the integer percentage the loader in Initialise reads back.
            int cinematicSpeed = (int)(fTimeScale * 100);
            UI.Notify("Cinematic Speed: " + cinematicSpeed.ToString() + "%");

            // Saving on every change makes the chosen speed the starting speed next session.
            ModSettings.SetValue("SPEED", "Speed", cinematicSpeed);
            ModSettings.Save();

            //update live
            Game.TimeScale = fTimeScale;
        }

        void UpdateKillCamTimer(int _elapsedTime)
        {
            // Scaling by the time scale stretches the shot in slow motion: at 0.5, the 2500 ms
            // timer needs 5000 ms of measured elapsed time.
            KillCamTimer -= (int)(_elapsedTime * fTimeScale);

            if (KillCamTimer <= 0)
            {
                // Clearing the target flags keeps a later press from reusing this shot's target
                // when the scan does not run, for example when the player is not on foot.
                CinematicCameraIsActive = false;
                PlayerIsTargeting = false;
                bFoundRayCastPed = false;

                //reset cinematic camera back to game camera
                World.RenderingCamera = null;
                // Restores normal speed; fTimeScale keeps the chosen slow speed for the next shot.
                Game.TimeScale = 1.0F;
            }
        }

        /// <summary>
        /// Arms the kill timer, picks a random spot beside the player and aims the shared camera at
        /// the target ped.
        /// </summary>
        public void NewStealthKillCamera(Ped _targetPed)
        {
            ccCinematic = null;

            Vector3 v3TargetedPed = _targetPed.Position;

            KillCamTimer = KillCamTimeLength;

            //calculate camera position
            //random x
            float fOffsetX = modRandomNumber.Next(-70, 70) / 100.0F;

            if (fOffsetX >= 0.0F)
            {
                fOffsetX += 3.0F;
            }
            else
            {
                fOffsetX -= 3.0F;
            }

            //random y
            float fOffsetY = modRandomNumber.Next(-100, 150) / 100.0F;

            //random z
            float fOffsetZ = modRandomNumber.Next(-50, 50) / 100.0F;


            Vector3 v3CameraPos = pdPlayer.GetOffsetInWorldCoords(new Vector3(fOffsetX, fOffsetY, fOffsetZ));

            //does ray cast from cam to target intersect obstacle
            RaycastResult FoundRay = World.Raycast(v3CameraPos, v3TargetedPed, IntersectOptions.Map | IntersectOptions.Objects);

            // Map geometry or objects between the camera and the target move the camera to the
            // mirror side; the new spot is not tested again.
            if (FoundRay.DitHitAnything)
            {
                fOffsetX *= -1.0F;
                v3CameraPos = pdPlayer.GetOffsetInWorldCoords(new Vector3(fOffsetX, fOffsetY, fOffsetZ));
            }

            ccCinematic = new cCinematicCamera("Melee");

            // Passes expiry 0, no movement and time scale 1 with a 30 degree view; the shot's
            // length comes from KillCamTimer instead.
            ccCinematic.Initialise(v3CameraPos, v3TargetedPed, 0, new Vector3(0.0F, 0.0F, 0.0F), false, 30.0F, 1.0F);
            // Aims at the ped itself, not the stored target position.
            ccCinematic.SetupWorldCamera(camCinematicWorldCamera, _targetPed);

            camCinematicWorldCamera.Shake(CameraShake.Hand, 1.0F);
            // Switches the view to the scripted camera until UpdateKillCamTimer resets it.
            World.RenderingCamera = camCinematicWorldCamera;
        }
    }
}
