/*
 * Runs the game's menu flow on top of the Manager base class. The constructor builds every screen,
 * and screen events (Activated, Cancelled, ChangedValue) move focus between them, hand the avatar
 * step to ChooseAvatar, and start games through Managers.callbacks. Event handlers have no
 * GameTime, so they only set flags such as resumePause, deferredLoading, deferredEnd and
 * deferredDunk, which Update acts on in the next frame. Trial mode adds an end-of-trial screen, a
 * slam dunk limit and a purchase panel. The per-player panels sit outside the base list, so Update
 * and render drive them by hand.
 */
using System;
using System.Collections.Generic;
using Maximinus;
using Maximinus.Menus;
using static Maximinus.Utils.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Basket
{
	/// <summary>
	/// Screens are created with their ScreenID as id, added in ScreenID order, and looked up
	/// throughout as screens[(int)ScreenID.X].
	/// </summary>
	public class GameMenus : Manager
	{

		/// <summary>
		/// AddScreen applies this to every registered screen, and the constructor sets it directly
		/// on the per-player panels, which skip AddScreen.
		/// </summary>
		private const float TransitionTime = 0.075f;

		/// <summary>
		/// Set once in the static constructor and used as the single text entry of the Credits
		/// screen.
		/// </summary>
		private static readonly string CreditsString;
		private static readonly Rectangle creditsSourceRect;
		/// <summary>
		/// Built in the constructor as a square whose side is 20% of the screen width, so a
		/// 1280x720 screen gives (768, 216, 256, 256).
		/// </summary>
		private Rectangle creditsDestRect = Rectangle.Empty; 

		/// <summary>
		/// The getter reads the shared screens list. GotoPressA changes this screen's position and
		/// entry before enabling it.
		/// </summary>
		public Screen ScreenPressA
		{
			get { return this.screens[(int)ScreenID.PressA]; }
		}

		/// <summary>
		/// Set to true in the static constructor and passed to most screens.
		/// </summary>
		private static readonly bool defaultDeco;

		/// <summary>
		/// Background overlay that render moves behind whichever screen is active, every frame.
		/// </summary>
		private RoundedRectangle bg;
		/// <summary>
		/// Cached in render so that ChangeFocus, Back and HandleInputChooseAvatar, which receive no
		/// GameTime, can pass it to ChooseAvatar and read real time.
		/// </summary>
		private GameTime gameTime;

		//Texture
		
		
		static Texture2D texChooseAvatarSolo;
		/// <summary>
		/// Set by Initialize. The constructor builds entries from several of these textures, so it
		/// reads whatever Initialize stored before the instance was created.
		/// </summary>
		static Texture2D texChooseAvatarMulti;
		static Texture2D texPressAToJoin;
		static Texture2D texReady;
		static Texture2D texPressA;
		static Texture2D texExit;
		static Texture2D texGameName;
		static Texture2D texExitButton;
		static Texture2D texPurchase;
		
		/// <summary>
		/// These rectangles stack in one vertical strip, each top edge equal to the previous
		/// bottom: 0+54=54, 54+45=99, 99+90=189, 189+72=261, 261+108=369.
		/// </summary>
		static readonly Rectangle srcReady = new Rectangle(0, 0, 126, 54);
		static readonly Rectangle srcPressA = new Rectangle(0, 54, 144, 45);
		static readonly Rectangle srcPressAToJoin = new Rectangle(0, 99, 144, 90);
		static readonly Rectangle srcReallyQuit = new Rectangle(0, 189, 208, 72);
		static readonly Rectangle srcChooseMulti = new Rectangle(0, 261, 432, 108);
		static readonly Rectangle srcChooseSolo = new Rectangle(0, 369, 504, 76);
		
		
		public static void Initialize(Texture2D texChooseAvatarSoloValue, Texture2D texChooseAvatarMultiValue, Texture2D texPressAToJoinValue, Texture2D texReadyValue, Texture2D texPressAValue, Texture2D texExitValue, Texture2D texGameNameValue, Texture2D texExitButtonValue, Texture2D texPurchaseValue)
		{
			texChooseAvatarSolo = texChooseAvatarSoloValue;
			texChooseAvatarMulti = texChooseAvatarMultiValue;
			texPressAToJoin = texPressAToJoinValue;
			texReady = texReadyValue;
			texPressA = texPressAValue;
			texExit = texExitValue;
			texGameName = texGameNameValue;
			texExitButton = texExitButtonValue;
			texPurchase = texPurchaseValue;
		}

		
		
		//Game States

		bool deferredEnd = false;
		/// <summary>
		/// True only after Shooting &gt; Play Solo. A Solo avatar pick then starts a solo game
		/// rather than a versus game. Focusing Main resets it.
		/// </summary>
		bool launchSolo;
		/// <summary>
		/// Set by the Pause screen's Resume entry and consumed in the next Update, which has the
		/// GameTime that ResumePause needs.
		/// </summary>
		bool resumePause;
		/// <summary>
		/// Set whenever a Slam Dunk mode is picked. When ChooseAvatar ends it turns the launch into
		/// a dunk contest through EndGame, and in multiplayer it skips the CPU question.
		/// </summary>
		bool deferredDunk;

		/// <summary>
		/// Horizontal placement ratio for a player's panel, in steps of 1.3/6 (about 0.2167): slot
		/// 0 gives 0.175, slot 1 about 0.392, slot 2 about 0.608, slot 3 about 0.825.
		/// </summary>
		float smallScreenRatioX(int i)
		{
			return 0.175f + i * (1.3f / 6);
		}
		
		static readonly Color ColorOverlay = Player.ColorOrangeDefault;


		//Results
		int AddCpuResult = -1;
		/// <summary>
		/// Opponent count for Play VS CPU. Starts at 1 to match the first option, and ChangedValue
		/// stores option index + 1.
		/// </summary>
		int HowManyOppResult = -1;
		/// <summary>
		/// Starts as a value with no enum member. The Activate handler or GotoEndDunk always
		/// assigns it before ChooseAvatar is focused.
		/// </summary>
		ChooseAvatar.TypeValue chooseAvatarType = (ChooseAvatar.TypeValue)(-1);

		//Timers
		bool deferredLoading = false;
		bool isLoading = false;
		double loadingStartTime = 0;
		/// <summary>
		/// Number of dots (0 to 3) currently shown on the loading screen. The entry is rebuilt only
		/// when this changes.
		/// </summary>
		int loadingDots = 0;

		
		/// <summary>
		/// The three per-player panel arrays below are built in the constructor and never go
		/// through AddScreen, so Update and render must drive them by hand.
		/// </summary>
		Screen[] screensPressAToJoin = new Screen[Player.MaxPlayers];
		Screen[] screensReady = new Screen[Player.MaxPlayers];
		RoundedRectangle exitButtonOverlay;

		RoundedRectangle purchaseOverlay;


		MenuScreen[] screensEnd = new MenuScreen[Player.MaxPlayers];

		Screen gameName;
		RoundedRectangle gameNameOverlay;

		Screen loading;
		MenuScreen getReady;
		MenuScreen screenChooseOpponents;
		
		/// <summary>
		/// One overlay per player slot, shared by that slot's join, ready and result panels. Update
		/// points it at whichever of them is being drawn.
		/// </summary>
		RoundedRectangle[] additionalOverlays = new RoundedRectangle[Player.MaxPlayers];
		
		/// <summary>
		/// Non-null while the short countdown before leaving multiplayer avatar selection runs. Set
		/// to null whenever the start condition fails or the countdown ends.
		/// </summary>
		Maximinus.Timer timerStartMulti = null;

		/// <summary>
		/// Written as a side effect of the CheckStartMultiplayerGame getter and read afterwards by
		/// Update and by ChangeFocus(AddCPUPlayers).
		/// </summary>
		int nbReady = 0;
	
		public GameMenus (Drawing2D draw2D) : base (draw2D)
		{

			// Corner texture width for all overlays. For example, 1280 / 80 = 16 pixels.
			int overlayTexWidth = (int)draw2D.ScreenSize.X / 80;
			
			creditsDestRect = new Rectangle((int)(draw2D.ScreenSize.X * 0.6f), (int)(draw2D.ScreenSize.Y * 0.3f), (int)(draw2D.ScreenSize.X * 0.2f), (int)(draw2D.ScreenSize.X * 0.2f));

			// The menus start on the main screen.
			this.wantedScreenId = (int)ScreenID.Main;
			bg = new RoundedRectangle(Rectangle.Empty);
			bg.TexWidth = overlayTexWidth; 
			bg.Color = ColorOverlay;
			
			// Static setting shared by every Screen: selected text is drawn in the same orange as
			// the overlays.
			Screen.colorStringSelected = Player.ColorOrangeDefault;
			
			// Each player slot gets a join prompt low on the screen (Y 0.66) and a ready badge
			// higher up (Y 0.32), both at that slot's X from smallScreenRatioX.
			for (int i = 0; i < Player.MaxPlayers; ++i)
			{
				additionalOverlays[i] = new RoundedRectangle(Rectangle.Empty);
				additionalOverlays[i].Color = ColorOverlay;
				additionalOverlays[i].TexWidth = overlayTexWidth; 

				
				// Per-player panels use id 0 and are not registered, so no Activated or Cancelled
				// handlers fire for them.
				screensPressAToJoin[i] = new Screen(0, "", draw2D, AlignX.Middle, defaultDeco);
				screensPressAToJoin[i].RatioXOverride = smallScreenRatioX(i);
				screensPressAToJoin[i].RatioYOverride = 0.66f;
				screensPressAToJoin[i].SetBlankTex(draw2D.BlankTex);
				screensPressAToJoin[i].SetEntry(new MenuEntryValue<Texture2D>(0, texPressAToJoin, draw2D.Font));
				screensPressAToJoin[i].TransitionTimeSeconds = TransitionTime;
				

				screensReady[i] = new Screen(0, "", draw2D, AlignX.Middle, defaultDeco);
				screensReady[i].RatioXOverride = smallScreenRatioX(i);
				screensReady[i].RatioYOverride = 0.32f;
				screensReady[i].SetBlankTex(draw2D.BlankTex);
				screensReady[i].SetEntry(new MenuEntryValue<Texture2D>(0, texReady, draw2D.Font));
				screensReady[i].TransitionTimeSeconds = TransitionTime;
			}

			// Screen.border is static, so it is set before each group of screens is built. The
			// result panels here are built with no border.
			Screen.border = 0;
			for (int i = 0; i < Player.MaxPlayers; ++i)
			{
				screensEnd[i] = new MenuScreen(0, "", draw2D, AlignX.Middle, defaultDeco, 1);
				screensEnd[i].RatioXOverride = smallScreenRatioX(i);
				screensEnd[i].RatioYOverride = 0.30f;
				screensEnd[i].SetBlankTex(draw2D.BlankTex);
				screensEnd[i].TransitionTimeSeconds = TransitionTime;
			}

			Screen.border = (int)draw2D.ScreenSize.X / 40;
			
			MenuScreen main = new MenuScreen((int)ScreenID.Main, "", draw2D, AlignX.Middle, defaultDeco);
			main.AddEntry("Slam Dunk", (int)ActionIDMain.Slamdunk);
			main.AddEntry("Shooting", (int)ActionIDMain.Shooting);
			main.AddEntry("Credits", (int)ActionIDMain.Credits);
			AddScreen(main);

			MenuScreen howManyOpponents = new MenuScreen((int)ScreenID.HowManyOpponents, "", draw2D, AlignX.Middle, defaultDeco);
			List<MenuEntryValue<string>> NumberOpponents = new List<MenuEntryValue<string>>();
			// Builds options labelled "1" to "3" with values 0 to 2. ChangedValue adds 1 to turn
			// the chosen index back into a count.
			for (int i = 0; i < 3; ++i)
			{
				NumberOpponents.Add(new MenuEntryValue<string>(i, (i + 1).ToString(), draw2D.Font, -1));

			}
			
			howManyOpponents.AddMultipleChoiceEntry("How many opponents ?", 0, NumberOpponents, 0);
			howManyOpponents.ChangedValue += new EventHandler<Maximinus.Utils.EventArgs2Integers>(this.ChangedValue);
			HowManyOppResult = 1;
			AddScreen(howManyOpponents);

			// Its option list depends on how many players are ready, so ChangeFocus(AddCPUPlayers)
			// fills it each time that screen opens.
			screenChooseOpponents = new MenuScreen((int)ScreenID.AddCPUPlayers, "", draw2D, AlignX.Middle, defaultDeco);
			screenChooseOpponents.ChangedValue += new EventHandler<Maximinus.Utils.EventArgs2Integers>(this.ChangedValue);
			AddScreen(screenChooseOpponents);

			MenuScreen chooseAvatarScreen = new MenuScreen((int)ScreenID.ChooseAvatar, "", draw2D, AlignX.Middle, defaultDeco, 0);
			AddScreen(chooseAvatarScreen);


			Screen screenPressA = new Screen((int)ScreenID.PressA, "", draw2D, AlignX.Middle, defaultDeco, (int)draw2D.ScreenSize.X / 160, 0.2f);
			AddScreen(screenPressA);
			
			Screen.border = (int)draw2D.ScreenSize.X /40;
			
			MenuScreen exitToMainMenu = new MenuScreen((int)ScreenID.Pause, "", draw2D, AlignX.Middle, defaultDeco, 2);
			// The title and the blank line below it use id -1 and are made unselectable, so the
			// cursor can only land on Resume or Main Menu.
			exitToMainMenu.AddEntry("Pause", -1);
			exitToMainMenu.entries[exitToMainMenu.entries.Count - 1].Selectable = false;
			exitToMainMenu.AddEntry("", -1);
			exitToMainMenu.entries[exitToMainMenu.entries.Count - 1].Selectable = false;
			exitToMainMenu.AddEntry("Resume", (int)ActionPause.Resume);
			exitToMainMenu.AddEntry("Main Menu", (int)ActionPause.MainMenu);
			AddScreen(exitToMainMenu);

			Screen.border = (int)draw2D.ScreenSize.X / 70;
			
			Screen exit = new Screen((int)ScreenID.Exit, "", draw2D, AlignX.Middle);
			exit.SetEntry(new MenuEntryValue<Texture2D>(0, texExit, draw2D.Font));
			AddScreen(exit);

			Screen.border = (int)draw2D.ScreenSize.X / 40;
			
			MenuScreen shooting = new MenuScreen((int)ScreenID.Shooting, "", draw2D, AlignX.Middle, defaultDeco);
			shooting.AddEntry("Play Solo", (int)ActionIDChooseSingleMulti.Solo);
			shooting.AddEntry("Play VS CPU", (int)ActionIDChooseSingleMulti.CPU);
			shooting.AddEntry("Party Play", (int)ActionIDChooseSingleMulti.PartyPlay);
			AddScreen(shooting);

			Screen.border = (int)draw2D.ScreenSize.X / 40;
			
			MenuScreen slamDunk = new MenuScreen((int)ScreenID.SlamDunk, "", draw2D, AlignX.Middle, defaultDeco);
			slamDunk.AddEntry("Play Solo", (int)ActionIDChooseSingleMulti.Solo);
			slamDunk.AddEntry("Party Play", (int)ActionIDChooseSingleMulti.PartyPlay);
			AddScreen(slamDunk);

			getReady = new MenuScreen((int)ScreenID.GetReady, "", draw2D, AlignX.Left, defaultDeco);
			AddScreen(getReady);


			loading = new Screen((int)ScreenID.Loading, "", draw2D, AlignX.Middle, defaultDeco);
			AddScreen(loading);

			Screen credits = new Screen((int)ScreenID.Credits, "", draw2D, AlignX.Middle, defaultDeco);
			credits.RatioYOverride = 0.63f;
			credits.SetEntry(new MenuEntryValue<string>(0, CreditsString, draw2D.Font));
			AddScreen(credits);

			// Its overlay is computed once from the layout here and never updated, so it assumes
			// this screen's rectangle stays fixed.
			Screen exitButton = new Screen((int)ScreenID.ExitButton, "", draw2D, AlignX.Right, defaultDeco, (int)draw2D.ScreenSize.X / 200, 0.85f);
			exitButton.RatioXOverride = 0.85f;
			exitButton.SetEntry(new MenuEntryValue<Texture2D>(0, texExitButton, draw2D.Font));
			
			exitButtonOverlay = new RoundedRectangle(OverlayWithOffset(exitButton.Overlay));
			
			exitButtonOverlay.TexWidth = overlayTexWidth; 
			exitButtonOverlay.Color = ColorOverlay;
			AddScreen(exitButton);

			Screen.border = (int)draw2D.ScreenSize.X / 40;
			
			MenuScreen endOfTrial = new MenuScreen((int)ScreenID.EndTrial, "", draw2D, AlignX.Middle, defaultDeco);
			// The title plus two blank entries, then three text lines. DefaultSelection points at
			// the last entry (index 5).
			endOfTrial.AddEntryValue(new MenuEntryValue<string>(0, "End of trial", draw2D.FontTitle));
			endOfTrial.AddEntry("", 1);
			endOfTrial.AddEntry("", 2);
			endOfTrial.AddEntryValue(new MenuEntryValue<string>(3, "The full game features", draw2D.Font, 3));
			endOfTrial.AddEntryValue(new MenuEntryValue<string>(4, "no time limit and", draw2D.Font, 4));
			endOfTrial.AddEntryValue(new MenuEntryValue<string>(5, "unlimited slam dunks" + Maximinus.Utils.newLine +" for only 1 $ / 80 MSP", draw2D.Font, 5));
			endOfTrial.DefaultSelection = endOfTrial.entries.Count - 1;

			AddScreen(endOfTrial);

			Screen.border = (int)draw2D.ScreenSize.X / 80; 
			
			// The last of its three lines (index 2) is preselected.
			MenuScreen noMoreDunk = new MenuScreen((int)ScreenID.NoMoreDunk, "", draw2D, AlignX.Middle, defaultDeco, 2);
			noMoreDunk.AddEntryValue(new MenuEntryValue<string>(0, "You have reached the slam dunk limits", draw2D.Font, 0));
			noMoreDunk.AddEntryValue(new MenuEntryValue<string>(1, "The full game features", draw2D.Font, 1));
			noMoreDunk.AddEntryValue(new MenuEntryValue<string>(2, "unlimited slam dunks" + Maximinus.Utils.newLine +" for only 1 $ / 80 MSP", draw2D.Font, 2));
			noMoreDunk.DefaultSelection = 2;
			AddScreen(noMoreDunk);
			
			// Left empty here. render fills it each time the purchase panel is shown, because its
			// content depends on the trial and player state at that moment.
			MenuScreen purchase = new MenuScreen((int)ScreenID.Purchase, "", draw2D, AlignX.Middle, defaultDeco, 99);
			purchase.RatioXOverride = 0.85f;
			purchase.RatioYOverride = 0.75f;
			AddScreen(purchase);
			
			// Title banner. ChangeFocus shows or hides it through DisplayGameName, and GotoPressA
			// shows it on the title screen.
			gameName= new Screen((int)ScreenID.GameName, "", draw2D, AlignX.Middle, defaultDeco, (int)draw2D.ScreenSize.X / 80, 0.18f);
			gameName.SetEntry(new MenuEntryValue<Texture2D>(0, texGameName, draw2D.Font));

			gameNameOverlay = new RoundedRectangle(OverlayWithOffset(gameName.Overlay));
			gameNameOverlay.TexWidth = overlayTexWidth;
			gameNameOverlay.Color = ColorOverlay;
			AddScreen(gameName);
			
			
		}

		// Just allows exit button if we are on main main
		public bool AllowExitButton
		{
			// True only while a screen is fully activated and that screen is Main.
			get { return this.AnyActivatedScreen && this.ActiveScreenId == (int)ScreenID.Main; }
		}
		
		public void GotoExit()
		{
			Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
			ChangeFocus((int)ScreenID.Exit);
		}
		
		/// <summary>
		/// At the end of a game the prompt goes near the top left (0.2, 0.15). Otherwise it sits at
		/// the bottom centre (0.5, 0.8) under the game name. The border is swapped to width/160
		/// only while the entry is set and the screen enabled, then restored, so other screens keep
		/// their spacing.
		/// </summary>
		public void GotoPressA(bool isEndGame = false)
		{
			if (isEndGame)
			{
				ScreenPressA.RatioXOverride = 0.2f;
				ScreenPressA.RatioYOverride = 0.15f;
			}
			else
			{
				ScreenPressA.RatioXOverride = 0.5f;
				ScreenPressA.RatioYOverride = 0.8f;
				gameName.Enable();
			}
			
			int borderSave = Screen.border;
			Screen.border = (int)draw2D.ScreenSize.X / 160;
			ScreenPressA.SetEntry(new MenuEntryValue<Texture2D>(0, texPressA, draw2D.Font));
			ScreenPressA.Enable();
			Screen.border = borderSave;
		}

		/// <summary>
		/// Sets wantedScreenId before Enable, as the constructor does for Main, so the menus come
		/// back on ChooseAvatar in results mode. It also marks the game as being in the menu.
		/// </summary>
		public void GotoEndDunk()
		{
			wantedScreenId = (int)ScreenID.ChooseAvatar;
			chooseAvatarType = ChooseAvatar.TypeValue.EndDunkContest;
			GameState.Current = GameState.ID.IN_MENU;
			this.Enable();
		}

		/// <summary>
		/// Shown only for human players. For example, pIndex 1 and shoot 3 give "Player 2 / Dunk 3
		/// / Get Ready". A shoot of -1 leaves out the dunk line.
		/// </summary>
		public void GetReady(int pIndex, int shoot)
		{
			if (Player.ByIndex((PlayerIndex)pIndex).Control == Player.ControlType.Human)
			{
				getReady.entries.Clear();
				getReady.AddEntry("  Player " + (pIndex+1).ToString("0") + (shoot != -1 ? " \n    Dunk " + shoot.ToString("0") : "") + " \n Get Ready ", 0);
				getReady.Enable();
			}
		}
		
		public void GetReadyFinished()
		{
			// Only a fully activated screen is disabled. A call made while the screen is still
			// activating leaves it on screen.
			if (getReady.state == Screen.State.Activated)
			{
				getReady.Disable();
			}
		}

		/// <summary>
		/// Grows a rectangle by one pixel on every side, so (10, 10, 100, 50) becomes (9, 9, 102,
		/// 52). Overlays use it to frame screens without touching their edges.
		/// </summary>
		private Rectangle OverlayWithOffset(Rectangle overlay)
		{
			Rectangle r = overlay;
			--r.X;
			--r.Y;
			r.Width += 2;
			r.Height += 2;
			return r;
		}
		
		/// <summary>
		/// Draws the overlays and extras that the base class does not know about, then calls
		/// base.render last so the registered screens draw after them. It also keeps the exit
		/// button and purchase panel in step with the current screens.
		/// </summary>
		public override void render(GameTime gameTime)
		{
			this.gameTime = gameTime;
			
			if (this.AnyActiveScreen)
			{
				bg.Rect = OverlayWithOffset(this.ActiveScreen.Overlay);

				bg.Draw(draw2D.SpriteBatch);
			}


			
			// The splash image crop is drawn with the Credits screen's tint for as long as that
			// screen is not fully deactivated, so it fades in and out with the screen.
			Screen scCredits = screens[(int) ScreenID.Credits];
			if (scCredits.state != Screen.State.Deactivated)
			{
				draw2D.SpriteBatch.Draw(BasketGame.splash, creditsDestRect, creditsSourceRect, scCredits.ColorTex);
			}


			Screen scExitButton = screens[(int) ScreenID.ExitButton];
			
			// The exit button follows the main menu: it is enabled while Main is in any state
			// other than deactivated, and disabled once Main is fully deactivated.
			if (screens[(int) ScreenID.Main].state != Screen.State.Deactivated && scExitButton.state == Screen.State.Deactivated)
			{
				scExitButton.Enable();	
			}

			if (screens[(int)ScreenID.Main].state == Screen.State.Deactivated && scExitButton.state != Screen.State.Deactivated)
			{
				scExitButton.Disable();	
			}

			if (scExitButton.state != Screen.State.Deactivated && scExitButton.state != Screen.State.Desactivating)
			{
				exitButtonOverlay.Draw(draw2D.SpriteBatch);
			}



			MenuScreen Purchase = (MenuScreen)screens[(int)ScreenID.Purchase];

			// The purchase panel is built only on the frame it goes from deactivated to shown, so
			// its entries reflect whether this player can buy and whether the end-of-trial screen
			// is active.
			if (DisplayPurchase)
			{
				if (Purchase.state == Screen.State.Deactivated)
				{
					bool userCanPurchase = Trial.UserCanPurchase(Managers.input.PlayerIndex);
					bool isInGame = this.ActiveScreenId == (int)ScreenID.EndTrial;
					
					int borderSave = Screen.border;
					// A narrower border (width/200) is used when the purchase button is present,
					// and width/80 otherwise. The previous value is restored after Enable.
					Screen.border = (int)draw2D.ScreenSize.X / (userCanPurchase ? 200 : 80);
					Purchase.entries.Clear();
					
					if (!isInGame)
					{
						Purchase.AddEntry("Trial Mode", 0);	
					}
					
					if (userCanPurchase)
					{
						Purchase.AddEntryValue(new MenuEntryValue<Texture2D>((int)ActionIDMain.Shooting, texPurchase, draw2D.Font));	
					}
					
					if (isInGame)
					{
						Purchase.AddEntryValue(new MenuEntryValue<Texture2D>((int)ActionIDMain.Shooting, texExitButton, draw2D.Font));	
					}

					// The overlay is computed after the entries are added so it fits the panel's
					// final size. The overlay is drawn only when the panel is neither deactivated
					// nor deactivating, the same test used below.
					purchaseOverlay = new RoundedRectangle(OverlayWithOffset(Purchase.Overlay));
					
					purchaseOverlay.TexWidth = (int)draw2D.ScreenSize.X / 80; 
					purchaseOverlay.Color = ColorOverlay;
					
					Purchase.Enable();
					Purchase.DontDisable = true;
					Screen.border = borderSave;
				}
			}
			else
			{
				if (Purchase.state != Screen.State.Deactivated)
				{
					Purchase.Disable();
				}
			}
			
			if (Purchase.state != Screen.State.Deactivated && Purchase.state != Screen.State.Desactivating)
			{
				purchaseOverlay.Draw(draw2D.SpriteBatch);
			}
				
			if (gameName.state != Screen.State.Deactivated && gameName.state != Screen.State.Desactivating)
			{
				gameNameOverlay.Draw(draw2D.SpriteBatch);
			}


			
			// Player-slot panels are rendered only in the matching ChooseAvatar mode: join and
			// ready panels for party play, result panels for the dunk contest.
			if (ChooseAvatar.Enabled && ChooseAvatar.Type == ChooseAvatar.TypeValue.Multiplayer)
			{
				for (int i = 0; i < Player.MaxPlayers; ++i)
				{
				    
					if (screensReady[i].HasToBeDrawn)
					{
						screensReady[i].render(draw2D, gameTime);
						if (screensReady[i].state != Screen.State.Desactivating)
							additionalOverlays[i].Draw(draw2D.SpriteBatch);
					}

					if (screensPressAToJoin[i].HasToBeDrawn)
					{
						screensPressAToJoin[i].render(draw2D, gameTime);
						if (screensPressAToJoin[i].state != Screen.State.Desactivating)
							additionalOverlays[i].Draw(draw2D.SpriteBatch);
					}
				}
			}

			if (ChooseAvatar.Enabled && ChooseAvatar.Type == ChooseAvatar.TypeValue.EndDunkContest)
			{
				for (int i = 0; i < Player.MaxPlayers; ++i)
				{
					if (screensEnd[i].HasToBeDrawn)
					{
						screensEnd[i].render(draw2D, gameTime);
						if (screensEnd[i].state != Screen.State.Desactivating)
							additionalOverlays[i].Draw(draw2D.SpriteBatch);
					}
				}
			}

			base.render(gameTime);
		}

		/// <summary>
		/// Runs base.Update first, then applies the deferred flags set by event handlers, watches
		/// loading and the ChooseAvatar lifecycle, and finally updates the per-player panels, which
		/// the base class does not update.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			//Handle when accompanying launching trial screen from disc accept screens
			if (AnyActivatedScreen && !Guide.IsTrialMode)
			{
				ScreenID screenId = (ScreenID)ActiveScreenId;
				
				if (screenId == ScreenID.NoMoreDunk || screenId == ScreenID.EndTrial)
				{
					// Leaving trial mode while either trial-only screen is up closes it as if the
					// player had backed out.
					this.HandleInput(ActionMenu.Desactivate);
				}
			}
			
			if (resumePause)
			{
				resumePause = false;
				Managers.callbacks.ResumePause(gameTime);
			}

			if (deferredLoading)
			{
				deferredLoading = false;
				isLoading = true;
				loadingStartTime = gameTime.TotalGameTime.TotalSeconds;
				loadingDots = 0;
			}

			if (isLoading)
			{
				// The dot count goes up twice per second and wraps at 4. For example, 1.7 s gives
				// 3.4, so 3 dots, and 2.1 s gives 4.2, so 0 dots. Missing dots are padded with
				// spaces so the label keeps its width.
				int newDots = ((int)((gameTime.TotalGameTime.TotalSeconds - loadingStartTime) * 2)%4);

				if (newDots != loadingDots)
				{
					loadingDots = newDots;
					loading.SetEntry(new MenuEntryValue<string>(0, "Loading " + (loadingDots >= 1 ? "." : "  ") + (loadingDots >= 2 ? "." : "  ") + (loadingDots >= 3 ? "." : "  "), draw2D.Font), false);
				}

				if (GameState.LoadingFinished) {
					isLoading = false;
					// Once loading completes, the ChooseAvatar request that was sent to Loading is
					// made again and now takes the loaded branch.
					ChangeFocus((int)ScreenID.ChooseAvatar);
				}
			}

			if (ChooseAvatar.Enabled)
			{
				// Set by confirming the CPU count. The menus are disabled and ChooseAvatar is
				// stopped here, where a GameTime is available.
				if (deferredEnd)
				{
					deferredEnd = false;
					Disable();
					ChooseAvatar.Stop(gameTime);
				}


				Screen scChooseAvatar = screens[(int)ScreenID.ChooseAvatar];

				// ChangeFocus leaves this screen deactivated right after starting ChooseAvatar. It
				// is enabled here only once ChooseAvatar has finished its transition and is not in
				// the CPU question step.
				if (scChooseAvatar.state == Screen.State.Deactivated && ChooseAvatar.Transitionning == false && !ChooseAvatar.ChooseOpponnents)
				{
					scChooseAvatar.Enable();

					if (ChooseAvatar.Type == ChooseAvatar.TypeValue.Multiplayer)
					{
						foreach (Screen screenPressAToJoin in screensPressAToJoin)
						{
							screenPressAToJoin.Enable();	
						}
					}

					if (ChooseAvatar.Type == ChooseAvatar.TypeValue.EndDunkContest)
					{
						List<Dunk.ContestResults.Result> orderedResults = Dunk.ContestResults.SortedResults;


						for (int i = 0; i < Player.MaxPlayers; ++i)
						{
							// For each contestant, scan the sorted results until that player's
							// entry is found. The rank is the number of contestants seen before
							// it. For example, sorted indices [2, 0, 1, 3] with contestants 0, 2
							// and 3 give player 3 rank 2, shown as "Rank 3". The scan reads up to
							// MaxPlayers sorted entries.
							if (Managers.dunk.IsDunkerInContest(i) && screensEnd[i].state == Screen.State.Deactivated)
							{
							
								int ranking = 0;
							    int index = 0;
							     
							    bool found = false;

							    for (int j = 0; !found && j < Player.MaxPlayers; ++j)
									if (orderedResults[j].index == i)
									{
										index = j;
										found = true;
									}
									else
									{
										if (Managers.dunk.IsDunkerInContest(orderedResults[j].index))
										{
											++ranking;
										}
									}
								
								// Best time is shown in milliseconds with three digits, so 0.245 s
								// becomes "245 MS". Dunk.ResponseTimeNone is shown as "XX".
								String res = Maximinus.Utils.newLine + (orderedResults[index].besttime == Dunk.ResponseTimeNone ? "      XX" : "    " + (orderedResults[index].besttime * 1000).ToString("000") + " MS");
									
								int borderSave = Screen.border;
								
								// In a multiplayer contest the winner's panel gets a wider border
								// and sits slightly lower (0.315 instead of 0.3). Its only entry
								// is preselected (selection 0); the other panels use 1. In a
								// single contest the panel is centred at 0.5 and has no rank line.
								bool isFinalResult = Managers.dunk.CurrentMode == Dunk.Mode.ContestMulti && ranking == 0;
								Screen.border = (int)draw2D.ScreenSize.X / (isFinalResult ? 50 : 80);
								
								String result =  (Managers.dunk.CurrentMode == Dunk.Mode.ContestMulti ? "    Rank " + (ranking+1).ToString("0") + Maximinus.Utils.newLine : "") + "Success " + orderedResults[index].DunkSucceded.ToString("0") + "/" + Dunk.MaxShots.ToString("0") + Maximinus.Utils.newLine + " Best Time" + res;

								screensEnd[i].RatioYOverride = isFinalResult ? 0.315f : 0.3f;
								screensEnd[i].RatioXOverride = Managers.dunk.CurrentMode == Dunk.Mode.ContestMulti ? smallScreenRatioX(i) : 0.5f;
								screensEnd[i].entries.Clear();
								screensEnd[i].AddEntry(result, 0);
								screensEnd[i].DefaultSelection = isFinalResult ? 0 : 1;

								screensEnd[i].Enable();

								Screen.border = borderSave;
							}
						}
					}
				}

				if (ChooseAvatar.Type == ChooseAvatar.TypeValue.Multiplayer && !ChooseAvatar.Stopping)
				{
					// The countdown starts when CheckStartMultiplayerGame holds and is dropped if
					// it stops holding, for example when a player joins or un-readies, so the game
					// starts only after the condition holds for the whole countdown.
					if (timerStartMulti == null)
					{
						if (CheckStartMultiplayerGame)
						{
							timerStartMulti = new Timer(gameTime, 2);
						}
					}
					else
					{
						if (!CheckStartMultiplayerGame)
						{
							timerStartMulti = null;
						}
						else if (timerStartMulti.IsFinished(gameTime))
						{
							timerStartMulti = null;

							// With every slot ready, or in dunk mode, avatar selection closes
							// straight away. Otherwise the players are asked how many CPU players
							// to add, and the join and ready panels are hidden.
							if (nbReady == Player.MaxPlayers || deferredDunk)
							{
								base.HandleInput(ActionMenu.Desactivate);
							}
							else if (!ChooseAvatar.ChooseOpponnents)
							{
								this.ChangeFocus((int)ScreenID.AddCPUPlayers);

								for (int i = 0; i < Player.MaxPlayers; ++i)
								{
									if (screensReady[i].state == Screen.State.Activated || screensReady[i].state == Screen.State.Activating)
										screensReady[i].Disable();	
									if (screensPressAToJoin[i].state == Screen.State.Activated || screensPressAToJoin[i].state == Screen.State.Activating)
										screensPressAToJoin[i].Disable();	
								}

								ChooseAvatar.ChooseOpponnents = true;
							}
						}
					}
				}

				// While ChooseAvatar is stopping, every per-player panel that is shown or
				// appearing is faded out.
				if (ChooseAvatar.Stopping)
				{
					for (int i = 0; i < Player.MaxPlayers; ++i)
					{
						if (screensReady[i].state == Screen.State.Activated || screensReady[i].state == Screen.State.Activating)
							screensReady[i].Disable();	
						if (screensPressAToJoin[i].state == Screen.State.Activated || screensPressAToJoin[i].state == Screen.State.Activating)
							screensPressAToJoin[i].Disable();	
						if (screensEnd[i].state == Screen.State.Activated || screensEnd[i].state == Screen.State.Activating)
							screensEnd[i].Disable();	

					}
				}
			}
			
			else if (ChooseAvatar.JustStopped)
			{
				if (GameState.Current == GameState.ID.IN_MENU)
				{
					if (ChooseAvatar.Type == ChooseAvatar.TypeValue.EndDunkContest || ChooseAvatar.Cancelled)
					{
						ChangeFocus((int)ScreenID.Main);
						
						if (ChooseAvatar.Type == ChooseAvatar.TypeValue.EndDunkContest)
						{
							//reset display
							foreach (Player player in Player.All)
							{
								player.Disable();
							}
						}
					}
					else
					{
						switch (ChooseAvatar.Type)
						{
							case ChooseAvatar.TypeValue.Solo:

								if (deferredDunk)
								{
									deferredDunk = false;
									// A Solo pick from the Slam Dunk menu starts a single-player
									// contest for the controller in PlayerIndexSingle, instead of
									// a shooting game.
									Managers.callbacks.EndGame(gameTime, (int)Managers.input.PlayerIndexSingle, true, Dunk.Mode.ContestSingle);
								}
								else
								{
									if (launchSolo)
									{
										GameState.Current = GameState.ID.PLAYING_SOLO;
										
										Managers.callbacks.ResetGame_Solo();
									}
									else
									{
										GameState.Current = GameState.ID.PLAYING_VERSUS;
										Managers.callbacks.ResetGame_Single_Versus(HowManyOppResult);
									}
								}
								break;
							
							case ChooseAvatar.TypeValue.Multiplayer:
								
								if (deferredDunk)
								{
									deferredDunk = false;
									Managers.callbacks.EndGame(gameTime, Player.IndexFirstJoiningMulti, true, Dunk.Mode.ContestMulti);
								}
								else
								{
									GameState.Current = GameState.ID.PLAYING_VERSUS;
									Managers.callbacks.ResetGame_Multi(AddCpuResult);
								}
								
								break;
						}
					}
				}
			}

			// Only one panel per slot is updated, in the order join, ready, result. The shared
			// overlay follows it, except while it fades out, when the overlay keeps its last
			// rectangle.
			for (int i = 0; i < Player.MaxPlayers; ++i)
			{
				if (screensPressAToJoin[i].HasToBeDrawn)
				{
					screensPressAToJoin[i].Update(gameTime);
					if (screensPressAToJoin[i].state != Screen.State.Desactivating)
						additionalOverlays[i].Rect = OverlayWithOffset(screensPressAToJoin[i].Overlay);
				}
				else if (screensReady[i].HasToBeDrawn)
				{
					screensReady[i].Update(gameTime);
					if (screensReady[i].state != Screen.State.Desactivating)
						additionalOverlays[i].Rect = OverlayWithOffset(screensReady[i].Overlay);
				}
				else if (screensEnd[i].HasToBeDrawn)
				{
					screensEnd[i].Update(gameTime);
					if (screensEnd[i].state != Screen.State.Desactivating)
						additionalOverlays[i].Rect = OverlayWithOffset(screensEnd[i].Overlay);
				}
				


			}


		}

		/// <summary>
		/// Counts joined players into ready and not-yet-ready ones, and stores the ready count in
		/// nbReady. It is true only with at least two ready players and nobody joined but not
		/// ready. For example, 3 joined with 2 ready gives false.
		/// </summary>
		private bool CheckStartMultiplayerGame
		{
			get
			{
				nbReady = 0;
				int nbJoin = 0;
				
				foreach (Player p in Player.All)
				{
					if (p.state.JoinMulti)
					{
						if (p.state.JoinMultiReady)
							++nbReady;
						else
							++nbJoin;
					}
				}

				return nbReady >= 2 && nbJoin == 0;
			}
		}
		
		/// <summary>
		/// Every registered screen sends its confirm and back events to Activate and Back and uses
		/// the shared transition time.
		/// </summary>
		public override void AddScreen(Screen s)
		{
			s.Activated += this.Activate;
			s.Cancelled += this.Back;
			s.TransitionTimeSeconds = TransitionTime;
			base.AddScreen(s);
		}

		/// <summary>
		/// Only in trial mode. Simplified, it is true when Main, NoMoreDunk or EndTrial is
		/// activated or still activating.
		/// </summary>
		public bool DisplayPurchase
		{
			get
			{
				return Guide.IsTrialMode && (!(screens[(int) ScreenID.Main].state != Screen.State.Activated &&
				       screens[(int) ScreenID.Main].state != Screen.State.Activating &&
				       screens[(int) ScreenID.NoMoreDunk].state != Screen.State.Activated &&
				       screens[(int) ScreenID.NoMoreDunk].state != Screen.State.Activating &&
				       screens[(int) ScreenID.EndTrial].state != Screen.State.Activated) || screens[(int)ScreenID.EndTrial].state == Screen.State.Activating);
			}
		}
		
		/// <summary>
		/// Lists the screens that show the title banner, and only while avatar selection is not
		/// running. All other screens hide it.
		/// </summary>
		private static bool DisplayGameName(ScreenID newId)
		{
			switch (newId)
			{
				case ScreenID.Main:
				case ScreenID.HowManyOpponents:
				case ScreenID.Exit:
				case ScreenID.Shooting:
				case ScreenID.SlamDunk:	
				case ScreenID.Loading:
				case ScreenID.Credits:
				case ScreenID.EndTrial:
				case ScreenID.NoMoreDunk:
					return !ChooseAvatar.Enabled;

				default:
					return false;
			}
		}
		
		public static bool AlmostPlaying
		{
			get
			{
				// True while avatar selection is closing toward a game, that is, stopping without
				// having been cancelled.
				return ChooseAvatar.Enabled && ChooseAvatar.Stopping && !ChooseAvatar.Cancelled;
			}
		}
		
		/// <summary>
		/// Entry ids read back from e.value in Activate. These ids, not the order of the entries on
		/// screen, decide the action: Slam Dunk is listed first on the main menu but has value 1.
		/// </summary>
		enum ActionIDMain {Shooting, Slamdunk, Credits};
		enum ActionIDChooseSingleMulti {Solo, CPU, PartyPlay};
		enum ActionPause {Resume, MainMenu};

		public enum ScreenID
		{
			Main = 0,
			HowManyOpponents,
			AddCPUPlayers,
			ChooseAvatar,
			PressA,
			Pause,
			Exit,
			Shooting,
			SlamDunk,
			GetReady,
			Loading,
			Credits,
			ExitButton,
			EndTrial,
			NoMoreDunk,
			Purchase,
			GameName
		};

		/// <summary>
		/// In trial mode the request is redirected to EndTrial once more than six minutes of real
		/// time have passed, when going to Main or when leaving Main for anything other than
		/// EndTrial. The recursive call with EndTrial fails that test, so it reaches the base
		/// class. It also resets the purchase panel so render rebuilds it for the new screen.
		/// </summary>
		protected override void ChangeFocus(int id)
		{
			//Show trial end
			if (Guide.IsTrialMode && (id == (int)ScreenID.Main || (id != (int)ScreenID.EndTrial && AnyActivatedScreen && ActiveScreenId == 0)) && gameTime.TotalRealTime.TotalMinutes > 6)
			{
				screens[(int)ScreenID.Purchase].state = Screen.State.Deactivated;
				ChangeFocus((int)ScreenID.EndTrial);
			}
			//Unlimit Dunk
			else if (id == (int)ScreenID.SlamDunk && Guide.IsTrialMode && Managers.dunk.contestNumber >= 2)
			{
				ChangeFocus((int)ScreenID.NoMoreDunk);
			}
			else
			{
				base.ChangeFocus (id);

				if (DisplayGameName((ScreenID)id))
				{
					if (gameName.state != Screen.State.Activated)
					{
						gameName.Enable();
					}
				}
				
				else
				{
					if (gameName.state != Screen.State.Deactivated)
					{
						gameName.Disable();
					}
				}

			
				// Per-screen set-up after the focus change: clears stale flags, starts loading,
				// prepares avatar selection, or builds the CPU options.
				switch ((ScreenID)id)
				{
					case ScreenID.Pause:
						resumePause = false;
						break;

					case ScreenID.Main:
						launchSolo = false;
						break;

					case ScreenID.SlamDunk:
						deferredDunk = false;
						break;

					case ScreenID.Loading:
						deferredLoading = true;
						loading.SetEntry(new MenuEntryValue<string>(0, "Loading   ", draw2D.Font));

						break;


					case ScreenID.ChooseAvatar:


						// If assets are still loading, the Loading screen is shown instead, and
						// Update calls this again once loading finishes.
						if (!GameState.LoadingFinished)
						{
							ChangeFocus((int)ScreenID.Loading);
						}
						else
						{

							MenuScreen screen = (MenuScreen)ActiveScreen;
							screen.entries.Clear();
							switch (chooseAvatarType)
							{
								case ChooseAvatar.TypeValue.Solo:
									screen.RatioYOverride = 0.175f;
									screen.RatioXOverride = 0.5f;
									screen.AddEntryValue(new MenuEntryValue<Texture2D>(0, texChooseAvatarSolo, draw2D.Font));
									break;

								case ChooseAvatar.TypeValue.Multiplayer:
									// A fresh party game resets the CPU count and every player's
									// join and ready flags, so players from a previous session
									// must join again.
									AddCpuResult = 0;

									foreach (Player player in Player.All)
									{
										player.state.JoinMulti = false;
										player.state.JoinMultiReady = false;
									}

									screen.RatioYOverride = 0.15f;
									screen.RatioXOverride = 0.5f;
									screen.AddEntryValue(new MenuEntryValue<Texture2D>(0, texChooseAvatarMulti, draw2D.Font));
									break;
									
								case ChooseAvatar.TypeValue.EndDunkContest:
									screen.RatioYOverride = 0.125f;
									screen.RatioXOverride = 0.5f;
									screen.AddEntryValue(new MenuEntryValue<string>(0, "Slam Dunk Results", draw2D.Font));
									break;
							}

							ChooseAvatar.Start(gameTime, chooseAvatarType);
							// Forced to deactivated so that Update enables it only after
							// ChooseAvatar's own transition has finished.
							screen.state = Screen.State.Deactivated;
						}

						break;

					case ScreenID.AddCPUPlayers:
						List<MenuEntryValue<string>> NumberOpponentsToAdd = new List<MenuEntryValue<string>>();
						// Offers 0 up to the number of free slots. For example, with 4 slots and 2
						// ready players the loop runs for i < 3, giving 0, 1 and 2.
						for (int i = 0; i < (Player.MaxPlayers - nbReady + 1); ++i)
						{
							NumberOpponentsToAdd.Add(new MenuEntryValue<string>(i, i.ToString(), draw2D.Font, -1));

						}
						
						screenChooseOpponents.SetMultipleChoiceEntry("Add CPU players ?", 0, NumberOpponentsToAdd, 0);
						deferredEnd = false;
						break;

					case ScreenID.HowManyOpponents:
						deferredEnd = false;
						break;
				}
			}
		}

		/// <summary>
		/// Filters input for a few special screens before passing it to the base class. While the
		/// trial lasts, EndTrial ignores all input. NoMoreDunk treats confirm as back and ignores
		/// everything else. Credits accepts only confirm and back.
		/// </summary>
		public override void HandleInput(ActionMenu action)
		{

			//End of Trial screen
			if (ActiveScreenId == (int)ScreenID.EndTrial)
			{
				if (Guide.IsTrialMode)
				{
					return;
				}
			}
			//No more dunk  screen
			else if (ActiveScreenId == (int)ScreenID.NoMoreDunk)
			{
				if (action == ActionMenu.Activate)
				{
					HandleInput(ActionMenu.Desactivate);
					return;
				}
				if (action != ActionMenu.Desactivate)
				{
					return;
				}
			}
			
			//Credits screen
			else if (ActiveScreenId == (int) ScreenID.Credits)
			{
				if (action != ActionMenu.Activate && action != ActionMenu.Desactivate)
				{
					return;
				}
			}
			
				base.HandleInput(action);
				
				// The click plays after the base class has moved the selection.
				if (action == ActionMenu.MvtUp || action == ActionMenu.MvtDown)
				{
					Audio.PlaySFX(Audio.SFXIDGlobal.Click);
				}


		}

		/// <summary>
		/// Handles one controller's input during avatar selection. Nothing is handled during
		/// transitions. In party play only a joined, not-ready player with a loaded avatar may
		/// change avatar.
		/// </summary>
		public void HandleInputChooseAvatar(PlayerIndex pIndex, Input.Action action)
		{
			Player pl = Player.ByIndex(pIndex);
			int iIndex = (int)pIndex;
			
			if (ChooseAvatar.Transitionning)
			{
				return;
			}

			if (ChooseAvatar.Type == ChooseAvatar.TypeValue.Multiplayer && (action == Input.Action.AVATAR_PERSO || action == Input.Action.AVATAR_RANDOM) && (!pl.state.JoinMulti || pl.state.JoinMultiReady || !pl.avatar.IsLoaded))
			{
				return;
			}


			switch (action)
			{
				case Input.Action.CANCEL:

					switch (ChooseAvatar.Type)
					{
						case ChooseAvatar.TypeValue.Solo:
						case ChooseAvatar.TypeValue.EndDunkContest:
							
							ChooseAvatar.Cancelled = true;
			
							base.HandleInput(ActionMenu.Desactivate);
							break;
						
						
						// In party play, back undoes one stage for that player: ready becomes
						// joined, joined becomes not joined. Only the controller in
						// PlayerIndexSingle can cancel the whole screen, and only when nobody has
						// joined.
						case ChooseAvatar.TypeValue.Multiplayer:
							
							if (pl.state.JoinMultiReady)
							{
								Audio.PlaySFX(Audio.SFXIDGlobal.MenuOff);
								pl.state.JoinMultiReady = false;
								screensReady[iIndex].Disable();
							}
							else if (pl.state.JoinMulti)
							{
								Audio.PlaySFX(Audio.SFXIDGlobal.MenuOff);
								pl.state.JoinMulti = false;
								screensPressAToJoin[iIndex].Enable();
							}
							else if (pIndex == Managers.input.PlayerIndexSingle && Player.AllJoinMultiFalse)
							{
								ChooseAvatar.Cancelled = true;
				
								base.HandleInput(ActionMenu.Desactivate);
							}

							break;
					}

					break;

				case Input.Action.ACTIVATE:

					if (ChooseAvatar.Type == ChooseAvatar.TypeValue.Solo)
					{
						Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
						ChooseAvatar.Stop(gameTime);
						Disable();
					}
					else if (ChooseAvatar.Type == ChooseAvatar.TypeValue.Multiplayer)
					{
						if (!pl.state.JoinMulti)
						{
							Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
							pl.state.JoinMulti = true;
							screensPressAToJoin[iIndex].Disable();
						}
						else if (!pl.state.JoinMultiReady)
						{
							Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
							pl.state.JoinMultiReady = true;
							screensReady[iIndex].Enable();
						}
					}
					else if (ChooseAvatar.Type == ChooseAvatar.TypeValue.EndDunkContest)
					{
						ChooseAvatar.Cancelled = true;
						base.HandleInput(ActionMenu.Desactivate);
					}

					break;

				case Input.Action.AVATAR_PERSO:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
					Player.ByIndex(pIndex).SetPlayerAvatar();
					break;

				case Input.Action.AVATAR_RANDOM:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
					Player.ByIndex(pIndex).ChangeAvatarRandom();
					break;
			}
		}

		/// <summary>
		/// Confirm handler for registered screens. e.value is the id of the chosen entry, and the
		/// active screen decides how it is read.
		/// </summary>
		void Activate(object sender, Maximinus.Utils.EventArgsInteger e)
		{
			switch ((ScreenID) this.ActiveScreen.Id)
			{
				case ScreenID.Exit:
					GameState.Exit = true;
					break;
				
				case ScreenID.Pause:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
					
					GameState.UnsetPause();
					
					switch ((ActionPause)e.value)
					{
						case ActionPause.Resume:
							// Only a flag is set here. Update calls ResumePause on the next frame
							// with its GameTime.
							resumePause = true;
							break;
						
							
						case ActionPause.MainMenu:
							//Avoid hooked players at main menu
							foreach (Player player in Player.All)
							{
								if (player.Enabled)
								{
									player.Disable();								
								}
							}
							
							ChangeFocus((int)ScreenID.Main);
							Managers.countdown.StopTimer();
							break;
					}		
					
					break;

				case ScreenID.Main:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
					switch ((ActionIDMain)e.value)
					{
						case ActionIDMain.Credits:
							ChangeFocus((int)ScreenID.Credits);
							break;

						case ActionIDMain.Shooting:
							ChangeFocus((int)ScreenID.Shooting);
							break;

						case ActionIDMain.Slamdunk:
							ChangeFocus((int)ScreenID.SlamDunk);
							break;
					}
					
					break;

				case ScreenID.Shooting:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
					switch ((ActionIDChooseSingleMulti)e.value)
					{
						case ActionIDChooseSingleMulti.Solo:
							launchSolo = true;
							chooseAvatarType = ChooseAvatar.TypeValue.Solo;
							ChangeFocus((int)ScreenID.ChooseAvatar);
							break;

						case ActionIDChooseSingleMulti.PartyPlay:
							chooseAvatarType = ChooseAvatar.TypeValue.Multiplayer;
							ChangeFocus((int)ScreenID.ChooseAvatar);
							break;

						case ActionIDChooseSingleMulti.CPU:
							ChangeFocus((int)ScreenID.HowManyOpponents);
							break;
					}

					break;

				case ScreenID.SlamDunk:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
					// Set before the mode is chosen, so either choice ends in a dunk contest.
					// Focusing SlamDunk clears it again.
					deferredDunk = true;
					
					switch ((ActionIDChooseSingleMulti)e.value)
					{
						case ActionIDChooseSingleMulti.Solo:
							chooseAvatarType = ChooseAvatar.TypeValue.Solo;
							ChangeFocus((int)ScreenID.ChooseAvatar);
							break;

						case ActionIDChooseSingleMulti.PartyPlay:
							chooseAvatarType = ChooseAvatar.TypeValue.Multiplayer;
							ChangeFocus((int)ScreenID.ChooseAvatar);
							break;
					}
					break;

				case ScreenID.AddCPUPlayers:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
					deferredEnd = true;
					break;

				case ScreenID.HowManyOpponents:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
					// launchSolo is false on this path, so a Solo avatar pick after choosing the
					// opponent count starts a versus game with HowManyOppResult opponents.
					chooseAvatarType = ChooseAvatar.TypeValue.Solo;
					ChangeFocus((int)ScreenID.ChooseAvatar);
					break;

				case ScreenID.Credits:
				case ScreenID.EndTrial:
				case ScreenID.NoMoreDunk:	
					HandleInput(ActionMenu.Desactivate);
					break;
				
			}
		}

		/// <summary>
		/// Back handler for registered screens. Leaving avatar selection stops ChooseAvatar and
		/// clears a pending dunk if it was cancelled. The listed screens return to Main with the
		/// back sound.
		/// </summary>
		void Back(object sender, EventArgs e)
		{
			switch ((ScreenID) this.ActiveScreen.Id)
			{
				case ScreenID.ChooseAvatar:
					if (ChooseAvatar.Cancelled)
					{
						deferredDunk = false;
					}
					if (ChooseAvatar.Type == ChooseAvatar.TypeValue.EndDunkContest ||  ChooseAvatar.Cancelled)
					{
						Audio.PlaySFX(Audio.SFXIDGlobal.MenuOff);
					}
					
					ChooseAvatar.Stop(gameTime);
					this.ChangeFocus((int)ScreenID.Main);
					this.ActiveScreen.state = Screen.State.Deactivated;
					break;

				case ScreenID.HowManyOpponents:
				case ScreenID.Exit:
				case ScreenID.Shooting:
				case ScreenID.SlamDunk:
				case ScreenID.Credits:
				case ScreenID.EndTrial:
				case ScreenID.NoMoreDunk:
					Audio.PlaySFX(Audio.SFXIDGlobal.MenuOff);				
					ChangeFocus((int)ScreenID.Main);
					break;
			}
		}
		
		/// <summary>
		/// Stores the option chosen on the two counting screens. e.value2 is the option index: for
		/// opponents it is stored plus one, for CPU players as is.
		/// </summary>
		void ChangedValue(object sender, Maximinus.Utils.EventArgs2Integers e)
		{
			Audio.PlaySFX(Audio.SFXIDGlobal.Click);
			switch ((ScreenID)this.ActiveScreen.Id)
			{
				case ScreenID.HowManyOpponents:
					HowManyOppResult = e.value2 + 1;
					break;
			
				case ScreenID.AddCPUPlayers:
					AddCpuResult = e.value2;
					break;
			}
		}
		/// <summary>
		/// Sets the static credits text, a 520x520 crop of the splash texture drawn next to the
		/// credits, and the default decoration flag before any instance is built.
		/// </summary>
		static GameMenus()
		{
			CreditsString = " Design & Execution by Sample Studio" + Maximinus.Utils.newLine + "   A one-man development studio" + Maximinus.Utils.newLine + "     from Sampleton" + Maximinus.Utils.newLine + Maximinus.Utils.newLine + "WEB         WWW.STUDIO.EXAMPLE" + Maximinus.Utils.newLine + "EMAIL      GAMES@STUDIO.EXAMPLE" + Maximinus.Utils.newLine + "YOUTUBE  STUDIOGAMES" + Maximinus.Utils.newLine + Maximinus.Utils.newLine + "Music : 'Style Funk' and 'Just Nasty'" + Maximinus.Utils.newLine + "by Alex Sample (music.example)" + Maximinus.Utils.newLine + Maximinus.Utils.newLine + "Buzzer sound FX: license Sampling Plus 1.0, author sampleuser" + Maximinus.Utils.newLine + Maximinus.Utils.newLine + "Font 1 : FM College Team, author Chris Sample" + Maximinus.Utils.newLine + "Font 2 : Komika Title Wide, author Vigilante Typeface Corporation" + Maximinus.Utils.newLine + "Font 3 : Pixel Splitter, author Jordan Sample";
			creditsSourceRect = new Rectangle(0, 0, 520, 520);
			defaultDeco = true;
		}

	}
}
