// Stand-in for the game and its script host (ScriptHookVDotNet), which cannot run here: only the
// members that the script and its library call, plus plain state that a host sets to lay out a world.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GTA.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}

namespace GTA
{
    public enum Control
    {
        MeleeAttackLight,
        ScriptPadLeft,
        ScriptPadRight,
        PhoneLeft,
        PhoneRight
    }

    /// <summary>
    /// Base of a script; the host raises Tick once a frame and KeyUp on a released key.
    /// </summary>
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyUp;

        public int Interval { get; set; }

        /// <summary>
        /// Runs one frame: the controls the host pressed are just pressed during this tick only.
        /// </summary>
        public void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
            Game.JustPressedControls.Clear();
            Game.bControlsDisabled = false;
        }

        public void RaiseKeyUp(Keys key)
        {
            KeyUp?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public static class Game
    {
        public static int GameTime;
        public static float TimeScale = 1.0F;
        public static Player Player = new Player();
        public static List<Control> JustPressedControls = new List<Control>();
        internal static Boolean bControlsDisabled;

        public static Boolean IsControlJustPressed(int group, Control control)
        {
            return !bControlsDisabled && JustPressedControls.Contains(control);
        }

        /// <summary>
        /// Lasts for the rest of the current frame only.
        /// </summary>
        public static void DisableAllControlsThisFrame(int group)
        {
            bControlsDisabled = true;
        }
    }

    public class Player
    {
        public Ped Character = new Ped(new Math.Vector3(0.0F, 0.0F, 0.0F));
        /// <summary>
        /// The ped the player targets, or null.
        /// </summary>
        public Ped Target;
    }

    public static class UI
    {
        public static void Notify(string message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Drawing is the renderer's part, so Draw draws nothing here.
    /// </summary>
    public class UIRectangle
    {
        public Point Position;

        public virtual void Draw()
        {
        }
    }

    public class UIContainer : UIRectangle
    {
        public List<UIText> Items = new List<UIText>();
    }

    public class UIText
    {
        public string Caption;
        public Point Position;
        public float Scale;

        public UIText(string caption, Point position, float scale)
        {
            Caption = caption;
            Position = position;
            Scale = scale;
        }
    }
}
