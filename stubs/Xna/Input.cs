// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Input game pads: four connected pads whose buttons are pressed by GamePad.Press or by keys read while Game.Run runs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftStick = 64,
        RightStick = 128,
        LeftShoulder = 256,
        RightShoulder = 512,
        BigButton = 2048,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768
    }

    public static class GamePad
    {
        private const int HoldTicks = 4;
        private static readonly object sync = new object();
        private static readonly int[,] hold = new int[4, 16];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            Buttons down = 0;
            lock (sync)
            {
                for (int bit = 0; bit < 16; bit++)
                {
                    if (hold[(int)playerIndex, bit] > 0)
                    {
                        down |= (Buttons)(1 << bit);
                    }
                }
            }
            return new GamePadState(down);
        }

        public static void Press(PlayerIndex player, Buttons button)
        {
            lock (sync)
            {
                for (int bit = 0; bit < 16; bit++)
                {
                    if (((int)button & (1 << bit)) != 0)
                    {
                        // A press holds the button for HoldTicks ticks. Tick's Advance takes it
                        // from 5 to 4 before the first Update, so it reads as down for four
                        // Updates and is released at the fifth.
                        hold[(int)player, bit] = HoldTicks + 1;
                    }
                }
            }
        }

        internal static bool IsHeld(PlayerIndex player, Buttons button)
        {
            return GetState(player).IsButtonDown(button);
        }

        internal static void Advance()
        {
            lock (sync)
            {
                for (int pad = 0; pad < 4; pad++)
                {
                    for (int bit = 0; bit < 16; bit++)
                    {
                        if (hold[pad, bit] > 0)
                        {
                            hold[pad, bit]--;
                        }
                    }
                }
            }
        }
    }

    public struct GamePadState
    {
        private readonly Buttons down;

        internal GamePadState(Buttons down)
        {
            this.down = down;
        }

        /// <summary>
        /// The sticks always read zero.
        /// </summary>
        public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }

        public bool IsButtonDown(Buttons button)
        {
            return (down & button) == button;
        }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get { return Vector2.Zero; } }
        public Vector2 Right { get { return Vector2.Zero; } }
    }

    internal static class KeyFeed
    {
        private static readonly Queue<char> queue = new Queue<char>();
        private static PlayerIndex pad = PlayerIndex.One;
        private static PlayerIndex lastPad;
        private static Buttons lastButton;
        private static bool piped;

        public static void Start()
        {
            piped = Console.IsInputRedirected;
            if (piped)
            {
                Thread reader = new Thread(Read);
                reader.IsBackground = true;
                reader.Start();
            }
        }

        public static void ReadTerminal()
        {
            while (!piped && Console.KeyAvailable)
            {
                ConsoleKeyInfo key = Console.ReadKey(true);
                switch (key.Key)
                {
                    case ConsoleKey.Enter: Apply('\n'); break;
                    case ConsoleKey.Escape: Apply('\u001b'); break;
                    case ConsoleKey.LeftArrow: Apply('h'); break;
                    case ConsoleKey.DownArrow: Apply('j'); break;
                    case ConsoleKey.UpArrow: Apply('k'); break;
                    case ConsoleKey.RightArrow: Apply('l'); break;
                    default: Apply(key.KeyChar); break;
                }
            }
        }

        public static void Pump()
        {
            lock (queue)
            {
                // Piped characters wait until the last pressed button is released, so "aa" gives
                // two separate presses of A rather than one long hold.
                while (queue.Count > 0 && (lastButton == 0 || !GamePad.IsHeld(lastPad, lastButton)))
                {
                    Apply(queue.Dequeue());
                }
            }
        }

        private static void Read()
        {
            int c;
            while ((c = Console.In.Read()) != -1)
            {
                lock (queue)
                {
                    queue.Enqueue((char)c);
                }
            }
        }

        private static void Apply(char c)
        {
            c = char.ToLowerInvariant(c);
            // Digits 1 to 4 only choose the pad for later buttons; other unmapped characters are
            // ignored.
            if (c >= '1' && c <= '4')
            {
                pad = (PlayerIndex)(c - '1');
                return;
            }
            Buttons button;
            switch (c)
            {
                case 'a': button = Buttons.A; break;
                case 'b': button = Buttons.B; break;
                case 'x': button = Buttons.X; break;
                case 'y': button = Buttons.Y; break;
                case '\n': button = Buttons.Start; break;
                case '\u001b':
                case 'e': button = Buttons.Back; break;
                case 'h': button = Buttons.DPadLeft; break;
                case 'j': button = Buttons.DPadDown; break;
                case 'k': button = Buttons.DPadUp; break;
                case 'l': button = Buttons.DPadRight; break;
                default: return;
            }
            GamePad.Press(pad, button);
            lastPad = pad;
            lastButton = button;
        }
    }
}
