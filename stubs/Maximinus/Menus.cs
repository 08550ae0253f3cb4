// Replacement for the maker's library Maximinus (Menus: screens, menu screens, their entries and the screen manager), written from its callers in src/.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ActionMenu = Maximinus.Utils.Input.ActionMenu;

namespace Maximinus.Menus
{
    public enum AlignX { Left, Middle, Right }

    public abstract class MenuEntry
    {
        internal int Id;
        public bool Selectable = true;
        internal readonly SpriteFont Font;
        internal readonly int Position;
        internal List<MenuEntryValue<string>> Choices;
        internal int ChoiceIndex;
        private readonly object content;

        protected MenuEntry(int id, object content, SpriteFont font, int position)
        {
            Id = id;
            this.content = content;
            Font = font;
            Position = position;
        }

        internal Texture2D Texture
        {
            get { return content as Texture2D; }
        }

        internal string Text
        {
            get
            {
                string text = content as string;
                if (text != null && Choices != null && ChoiceIndex >= 0 && ChoiceIndex < Choices.Count)
                {
                    text += "  < " + Choices[ChoiceIndex].Text + " >";
                }
                return text;
            }
        }

        internal Vector2 Size
        {
            get
            {
                if (Texture != null)
                {
                    return new Vector2(Texture.Width, Texture.Height);
                }
                return Text != null ? Font.MeasureString(Text) : Vector2.Zero;
            }
        }
    }

    public class MenuEntryValue<T> : MenuEntry
    {
        public MenuEntryValue(int id, T value, SpriteFont font) : this(id, value, font, -1)
        {
        }

        public MenuEntryValue(int id, T value, SpriteFont font, int position) : base(id, value, font, position)
        {
        }
    }

    public class Screen
    {
        public enum State { Activating, Activated, Desactivating, Deactivated, Ended = Deactivated }

        public static int border;
        public static Color colorStringSelected = Color.Red;

        public State state = State.Deactivated;
        public float TransitionTimeSeconds = 0.25f;
        public float RatioXOverride = 0.5f;
        public float RatioYOverride = 0.5f;
        public bool DontDisable;

        public event EventHandler<Utils.EventArgsInteger> Activated;
        public event EventHandler Cancelled;

        internal readonly List<MenuEntry> items = new List<MenuEntry>();
        private readonly int id;
        private readonly string title;
        private readonly Drawing2D draw2D;
        private readonly AlignX alignX;
        private readonly bool deco;
        private readonly int fixedBorder = -1;
        private int borderSize;
        private Vector2 contentSize;
        private Texture2D blankTex;
        private float shown;
        private double lastSeconds;
        private bool restartClock = true;

        public Screen(int id, string title, Drawing2D draw2D, AlignX alignX) : this(id, title, draw2D, alignX, true)
        {
        }

        public Screen(int id, string title, Drawing2D draw2D, AlignX alignX, bool deco)
        {
            this.id = id;
            this.title = title;
            this.draw2D = draw2D;
            this.alignX = alignX;
            this.deco = deco;
            Measure();
        }

        public Screen(int id, string title, Drawing2D draw2D, AlignX alignX, bool deco, int border, float ratioY) : this(id, title, draw2D, alignX, deco)
        {
            fixedBorder = border;
            RatioYOverride = ratioY;
            Measure();
        }

        public int Id
        {
            get { return id; }
        }

        public bool HasToBeDrawn
        {
            get { return state != State.Deactivated; }
        }

        public Color ColorTex
        {
            get { return new Color(Color.White, shown); }
        }

        public Rectangle Overlay
        {
            get
            {
                int width = (int)contentSize.X + 2 * borderSize;
                int height = (int)contentSize.Y + 2 * borderSize;
                int x = (int)(RatioXOverride * draw2D.ScreenSize.X);
                int y = (int)(RatioYOverride * draw2D.ScreenSize.Y) - height / 2;
                if (alignX == AlignX.Middle)
                {
                    x -= width / 2;
                }
                else if (alignX == AlignX.Right)
                {
                    x -= width;
                }
                return new Rectangle(x, y, width, height);
            }
        }

        public void SetBlankTex(Texture2D texture)
        {
            blankTex = texture;
        }

        public void SetEntry(MenuEntry entry)
        {
            SetEntry(entry, true);
        }

        public void SetEntry(MenuEntry entry, bool resize)
        {
            items.Clear();
            items.Add(entry);
            if (resize)
            {
                Measure();
            }
        }

        internal void Measure()
        {
            borderSize = fixedBorder >= 0 ? fixedBorder : border;
            contentSize = TitleSize;
            foreach (MenuEntry entry in items)
            {
                Vector2 size = entry.Size;
                contentSize.X = Math.Max(contentSize.X, size.X);
                contentSize.Y += size.Y;
            }
        }

        private Vector2 TitleSize
        {
            get { return string.IsNullOrEmpty(title) ? Vector2.Zero : draw2D.FontTitle.MeasureString(title); }
        }

        public void Enable()
        {
            if (state == State.Activating || state == State.Activated)
            {
                return;
            }
            if (state == State.Deactivated)
            {
                shown = 0f;
                OnShow();
            }
            state = State.Activating;
            restartClock = true;
        }

        public void Disable()
        {
            if (state == State.Deactivated || state == State.Desactivating)
            {
                return;
            }
            if (state == State.Activated)
            {
                shown = 1f;
            }
            state = State.Desactivating;
            restartClock = true;
        }

        internal virtual void OnShow()
        {
        }

        public void Update(GameTime gameTime)
        {
            double now = gameTime.TotalGameTime.TotalSeconds;
            double elapsed = restartClock ? 0.0 : now - lastSeconds;
            lastSeconds = now;
            restartClock = false;
            float step = TransitionTimeSeconds > 0f ? (float)(elapsed / TransitionTimeSeconds) : 1f;
            if (state == State.Activating)
            {
                shown = Math.Min(1f, shown + step);
                if (shown >= 1f)
                {
                    state = State.Activated;
                }
            }
            else if (state == State.Desactivating)
            {
                shown = Math.Max(0f, shown - step);
                if (shown <= 0f)
                {
                    state = State.Deactivated;
                }
            }
        }

        internal virtual int SelectedIndex
        {
            get { return items.Count > 0 ? 0 : -1; }
        }

        internal virtual void HandleInput(ActionMenu action)
        {
            if (action == ActionMenu.Activate && Activated != null)
            {
                int selected = SelectedIndex;
                Activated(this, new Utils.EventArgsInteger(selected >= 0 ? items[selected].Id : -1));
            }
            else if (action == ActionMenu.Desactivate && Cancelled != null)
            {
                Cancelled(this, EventArgs.Empty);
            }
        }

        public void render(Drawing2D draw2D, GameTime gameTime)
        {
            Rectangle overlay = Overlay;
            SpriteBatch batch = draw2D.SpriteBatch;
            if (deco && blankTex != null)
            {
                batch.Draw(blankTex, overlay, new Color(Color.Black, 0.5f * shown));
            }
            Vector2 position = new Vector2(0f, overlay.Y + borderSize);
            if (!string.IsNullOrEmpty(title))
            {
                position.X = AlignedX(overlay, TitleSize.X);
                batch.DrawString(draw2D.FontTitle, title, position, ColorTex);
                position.Y += TitleSize.Y;
            }
            int selected = SelectedIndex;
            for (int i = 0; i < items.Count; ++i)
            {
                MenuEntry entry = items[i];
                Vector2 size = entry.Size;
                position.X = AlignedX(overlay, size.X);
                if (entry.Texture != null)
                {
                    batch.Draw(entry.Texture, new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y), ColorTex);
                }
                else if (entry.Text != null)
                {
                    batch.DrawString(entry.Font, entry.Text, position, i == selected ? new Color(colorStringSelected, shown) : ColorTex);
                }
                position.Y += size.Y;
            }
        }

        private float AlignedX(Rectangle overlay, float width)
        {
            if (alignX == AlignX.Left)
            {
                return overlay.X + borderSize;
            }
            if (alignX == AlignX.Right)
            {
                return overlay.X + overlay.Width - borderSize - width;
            }
            return overlay.X + (overlay.Width - width) / 2f;
        }
    }

    public class MenuScreen : Screen
    {
        public readonly List<MenuEntry> entries;
        public int DefaultSelection;
        public event EventHandler<Utils.EventArgs2Integers> ChangedValue;

        private readonly SpriteFont font;
        private int selection;

        public MenuScreen(int id, string title, Drawing2D draw2D, AlignX alignX, bool deco) : this(id, title, draw2D, alignX, deco, 0)
        {
        }

        public MenuScreen(int id, string title, Drawing2D draw2D, AlignX alignX, bool deco, int defaultSelection) : base(id, title, draw2D, alignX, deco)
        {
            entries = items;
            font = draw2D.Font;
            DefaultSelection = defaultSelection;
            selection = defaultSelection;
        }

        public void AddEntry(string text, int id)
        {
            AddEntryValue(new MenuEntryValue<string>(id, text, font));
        }

        public void AddEntryValue<T>(MenuEntryValue<T> entry)
        {
            if (entry.Position >= 0 && entry.Position < entries.Count)
            {
                entries.Insert(entry.Position, entry);
            }
            else
            {
                entries.Add(entry);
            }
            Measure();
        }

        public void AddMultipleChoiceEntry(string text, int id, List<MenuEntryValue<string>> values, int defaultValue)
        {
            MenuEntryValue<string> entry = new MenuEntryValue<string>(id, text, font);
            entry.Choices = values;
            entry.ChoiceIndex = defaultValue;
            AddEntryValue(entry);
        }

        public void SetMultipleChoiceEntry(string text, int id, List<MenuEntryValue<string>> values, int defaultValue)
        {
            entries.Clear();
            AddMultipleChoiceEntry(text, id, values, defaultValue);
        }

        internal override void OnShow()
        {
            selection = DefaultSelection;
        }

        internal override int SelectedIndex
        {
            get
            {
                for (int i = Math.Max(selection, 0); i < entries.Count; ++i)
                {
                    if (entries[i].Selectable)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        internal override void HandleInput(ActionMenu action)
        {
            int current = SelectedIndex;
            switch (action)
            {
                case ActionMenu.MvtUp:
                case ActionMenu.MvtDown:
                    int step = action == ActionMenu.MvtUp ? -1 : 1;
                    for (int i = current + step; current >= 0 && i >= 0 && i < entries.Count; i += step)
                    {
                        if (entries[i].Selectable)
                        {
                            selection = i;
                            break;
                        }
                    }
                    break;
                case ActionMenu.MvtLeft:
                case ActionMenu.MvtRight:
                    MenuEntry entry = current >= 0 ? entries[current] : null;
                    if (entry == null || entry.Choices == null)
                    {
                        break;
                    }
                    int choice = Math.Clamp(entry.ChoiceIndex + (action == ActionMenu.MvtLeft ? -1 : 1), 0, entry.Choices.Count - 1);
                    if (choice != entry.ChoiceIndex)
                    {
                        entry.ChoiceIndex = choice;
                        Measure();
                        if (ChangedValue != null)
                        {
                            ChangedValue(this, new Utils.EventArgs2Integers(entry.Id, choice));
                        }
                    }
                    break;
                default:
                    base.HandleInput(action);
                    break;
            }
        }
    }

    public class Manager
    {
        protected Drawing2D draw2D;
        protected List<Screen> screens = new List<Screen>();
        protected int wantedScreenId;
        private Screen activeScreen;

        public Manager(Drawing2D draw2D)
        {
            this.draw2D = draw2D;
        }

        public int WantedScreenId
        {
            get { return wantedScreenId; }
            set { wantedScreenId = value; }
        }

        public Screen ActiveScreen
        {
            get { return activeScreen; }
        }

        public int ActiveScreenId
        {
            get { return activeScreen != null ? activeScreen.Id : -1; }
        }

        public bool AnyActiveScreen
        {
            get { return activeScreen != null && activeScreen.state != Screen.State.Deactivated; }
        }

        public bool AnyActivatedScreen
        {
            get { return activeScreen != null && activeScreen.state == Screen.State.Activated; }
        }

        public virtual void AddScreen(Screen screen)
        {
            screens.Add(screen);
        }

        public void Enable()
        {
            ChangeFocus(wantedScreenId);
        }

        public void Disable()
        {
            foreach (Screen screen in screens)
            {
                if (!screen.DontDisable)
                {
                    screen.Disable();
                }
            }
        }

        protected virtual void ChangeFocus(int id)
        {
            Screen target = screens[id];
            foreach (Screen screen in screens)
            {
                if (screen != target && !screen.DontDisable)
                {
                    screen.Disable();
                }
            }
            activeScreen = target;
            target.Enable();
        }

        public virtual void HandleInput(ActionMenu action)
        {
            if (AnyActivatedScreen)
            {
                activeScreen.HandleInput(action);
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            foreach (Screen screen in screens)
            {
                screen.Update(gameTime);
            }
        }

        public virtual void render(GameTime gameTime)
        {
            foreach (Screen screen in screens)
            {
                if (screen.HasToBeDrawn)
                {
                    screen.render(draw2D, gameTime);
                }
            }
        }
    }
}
