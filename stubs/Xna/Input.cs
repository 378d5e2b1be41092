// Stand-in for XNA Game Studio 3.1: the gamepad and keyboard (input device), fed from standard input.
// Each line is one step: the Buttons named on it are held for the step's first 3 frames.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Input reaches player one only: GetState gives every other index a state with no button held.
    /// Sticks and triggers are digital, unlike XNA's analog values, because they are built from the
    /// held Buttons flags. Each thumbstick axis is -1, 0 or 1, and each trigger is 0 or 1.
    /// </summary>
    public enum PlayerIndex { One, Two, Three, Four }
}

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1 << 0, DPadDown = 1 << 1,
        Start = 1 << 4, LeftShoulder = 1 << 6, RightShoulder = 1 << 7,
        A = 1 << 8, B = 1 << 9, X = 1 << 10,
        LeftTrigger = 1 << 12, RightTrigger = 1 << 13,
        LeftThumbstickLeft = 1 << 14, LeftThumbstickRight = 1 << 15, LeftThumbstickUp = 1 << 16, LeftThumbstickDown = 1 << 17,
        RightThumbstickLeft = 1 << 18, RightThumbstickRight = 1 << 19, RightThumbstickUp = 1 << 20, RightThumbstickDown = 1 << 21,
    }

    public enum ButtonState { Released, Pressed }

    public static class GamePad
    {
        /// <summary>Where Game.Run reads its steps from; a test may put its own reader here.</summary>
        internal static TextReader Input = Console.In;

        /// <summary>The buttons player one holds in the current frame.</summary>
        internal static Buttons Held;

        private static readonly Dictionary<string, Buttons> Names = new Dictionary<string, Buttons>();

        static GamePad()
        {
            foreach (Buttons button in Enum.GetValues(typeof(Buttons))) Names[button.ToString()] = button;
        }

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState(playerIndex == PlayerIndex.One ? Held : 0);
        }

        /// <summary>The buttons named on a line of input; unknown words are ignored with a warning.</summary>
        internal static Buttons Parse(string line)
        {
            Buttons buttons = 0;
            foreach (string word in (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                Buttons button;
                if (Names.TryGetValue(word, out button)) buttons |= button;
                else Console.Error.WriteLine("(input: unknown button '{0}' ignored)", word);
            }
            return buttons;
        }
    }

    public struct GamePadState
    {
        private readonly Buttons held;

        internal GamePadState(Buttons held) { this.held = held; }

        public bool IsButtonDown(Buttons button) { return (held & button) == button; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }

        public GamePadButtons Buttons { get { return new GamePadButtons(held); } }
        public GamePadDPad DPad { get { return new GamePadDPad(held); } }

        public GamePadThumbSticks ThumbSticks
        {
            get
            {
                return new GamePadThumbSticks(
                    new Vector2(Axis(Input.Buttons.LeftThumbstickRight, Input.Buttons.LeftThumbstickLeft),
                                Axis(Input.Buttons.LeftThumbstickUp, Input.Buttons.LeftThumbstickDown)),
                    new Vector2(Axis(Input.Buttons.RightThumbstickRight, Input.Buttons.RightThumbstickLeft),
                                Axis(Input.Buttons.RightThumbstickUp, Input.Buttons.RightThumbstickDown)));
            }
        }

        public GamePadTriggers Triggers
        {
            get
            {
                return new GamePadTriggers(IsButtonDown(Input.Buttons.LeftTrigger) ? 1f : 0f,
                                           IsButtonDown(Input.Buttons.RightTrigger) ? 1f : 0f);
            }
        }

        /// <summary>
        /// Opposite directions held together cancel out: LeftThumbstickLeft with
        /// LeftThumbstickRight gives X = 0, a reading that a real stick never reports.
        /// </summary>
        private float Axis(Buttons plus, Buttons minus)
        {
            return (IsButtonDown(plus) ? 1f : 0f) - (IsButtonDown(minus) ? 1f : 0f);
        }
    }

    public struct GamePadButtons
    {
        private readonly Buttons held;
        internal GamePadButtons(Buttons held) { this.held = held; }
        private ButtonState Of(Buttons b) { return (held & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }

        public ButtonState Start { get { return Of(Buttons.Start); } }
    }

    public struct GamePadDPad
    {
        private readonly Buttons held;
        internal GamePadDPad(Buttons held) { this.held = held; }
        private ButtonState Of(Buttons b) { return (held & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }

        public ButtonState Up { get { return Of(Buttons.DPadUp); } }
        public ButtonState Down { get { return Of(Buttons.DPadDown); } }
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 left, Vector2 right) : this() { Left = left; Right = right; }
        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        public GamePadTriggers(float left, float right) : this() { Left = left; Right = right; }
        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    public enum Keys
    {
        Tab = 9, Enter = 13, Escape = 27, Space = 32, PageUp = 33, PageDown = 34,
        Left = 37, Up = 38, Right = 39, Down = 40, Delete = 46,
        L = 76, N = 78, Q = 81, S = 83,
        LeftShift = 160, RightShift = 161, LeftControl = 162, RightControl = 163,
        OemPlus = 187, OemMinus = 189,
    }

    /// <summary>No keyboard is attached: every key is up.</summary>
    public static class Keyboard
    {
        public static KeyboardState GetState() { return new KeyboardState(); }
    }

    public struct KeyboardState
    {
        public bool IsKeyDown(Keys key) { return false; }
        public bool IsKeyUp(Keys key) { return true; }
    }
}
