/*
 * Keeps and draws one player's score: a box with the player's avatar and a three-digit total,
 * placed in a column by rank, and a rising, fading "+N" popup for the last basket, with a badge
 * for shots without rebounds. Add updates the total and starts the popup and a pulse of the total;
 * Update animates rank moves, popup, pulse and avatar; ComputeTextures renders the avatar to a
 * texture; Render draws it all. LoadContent must run before the constructor, which reads texture
 * sizes, and ChangeAvatar before Update or ComputeTextures, which read avatar. Popup depths are
 * shared by all players through the static DepthInfo.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Maximinus;

namespace Basket
{
    public class Score
    {
        const int nbDigitsTotal = 3;
        const int nbDigitsCurrent = 2;
        /// <summary>
        /// Passed to Utils.incrementRatio as the length of a rank move.
        /// </summary>
        private const int rankTransNbFrames = 30;
        /// <summary>
        /// Duration in seconds of the pulse of the total after a score.
        /// </summary>
        const float nbSec_ScorePulse = 1.5f;

        public int Total { get { return total; } }
        private int total = 0;


        #region Total

        private int sizeTotalX, sizeTotalY;
        private Color color;
        private float ChangePositionRatio;
        /// <summary>
        /// Current row of the total box, which can be fractional; Render moves the box down by one
        /// box height plus gap per unit.
        /// </summary>
        private float rankValue;
        private float rankWanted, rankPrevious;
        private int sizeAvatar;
        private int offsetTotalY;
        private float depthScoreBox;

        /// <summary>
        /// Score for a shot at the near distance limit; the far limit gives 50.
        /// </summary>
        private const int MinScore = 5;

        public Color Color { set { color = value; } }

        private Vector2 posTotal = Vector2.Zero;

        private int sizeDigitTotal;

        private static Texture2D texBGTotal;
        private static Texture2D texP;
        private Texture2D texAvatar;

        /// <summary>
        /// Scratch rectangle reused for the avatar and for every digit in Render.
        /// </summary>
        private Rectangle itemRect = new Rectangle();
        private Vector2 itemRectCenter;
        private Vector2 itemRectOrigin;
        private bool showBonus = false;

        #endregion

        #region Current
        private int sizeCurrentX, sizeCurrentY;
        private int sizeDigitCurrent;
        private Maximinus.DigitTexture displayCurrent;
        private bool showCurrent;
        private float alphaCurrent;
        private Vector2 posCurrent;
        private Color colorCurrent;

        Rectangle rectCurrent = new Rectangle();
        private static Texture2D texBGCurrent;
        private static Texture2D texBonus;

        Rectangle rectBonus;

        /// <summary>
        /// Start point of the popup and the reference its rise is measured from; Add copies it and
        /// Update compares against it.
        /// </summary>
        public static Vector2 basketPos = new Vector2(0.133f, 0.250f);
        #endregion
        #region Shared
        RenderTarget2D renderAvatar;
        GraphicsDevice dev;

        AvatarRenderer avatar;
        bool avatarTexIsUpToDate;
        private static AvatarExpression expression = new AvatarExpression();
        private static AvatarAnimation anim = new AvatarAnimation(AvatarAnimationPreset.Stand0);
        private static Matrix Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 0.01f, 200);
        private static Matrix World = Matrix.CreateRotationY(MathHelper.PiOver2);

        private PlayerIndex pIndex;

        DigitTexture displayTotal;

        #endregion

        public static void LoadContent(ContentManager Content)
        {
            texBGTotal = Content.Load<Texture2D>("Models/scoreBox");
            texBGCurrent = Content.Load<Texture2D>("Models/scoreBoxCurrent");
            texBonus = Content.Load<Texture2D>("Models/scoreBoxBonus");
            texP = Content.Load<Texture2D>("Models/digits/digitP");
        }

        /// <summary>
        /// Layer depth of one player's popup, enabled while that popup is shown; the static
        /// DepthInfo array is indexed by PlayerIndex and shared by all instances.
        /// </summary>
        private class CurrentDepthInfo
        {
            public bool enabled;
            public double startTime;
            public float depth;
            public CurrentDepthInfo()
            {
                this.enabled = false;
            }
        }

        private static CurrentDepthInfo[] DepthInfo = new CurrentDepthInfo[Player.MaxPlayers]
        {
            new CurrentDepthInfo(),new CurrentDepthInfo(),new CurrentDepthInfo(),new CurrentDepthInfo(),
        };

        /// <summary>
        /// -1 means no pulse is running; otherwise it holds the game time in seconds at which the
        /// last score was added.
        /// </summary>
        double startTimeTotalPulse = -1;
        /// <summary>
        /// Per-digit size and colour-blend factors, written by Update and EnableDunkMode and read
        /// by Render.
        /// </summary>
        float[] scorePulseScale = new float[nbDigitsTotal];
        float[] scorePulseColorScale = new float[nbDigitsTotal];

        /// <summary>
        /// Sizes derive from the viewport width and texture aspect ratios. Example: a 1280-wide
        /// viewport gives a total box 200 wide (1280 / 6.399), its height from the scoreBox aspect
        /// ratio, a 10% vertical gap, an avatar square of about 91% and digits of 75% of that
        /// height. The popup box is 157/1920 of the width plus one, so 158 at 1920.
        /// </summary>
        public Score(Drawing2D draw2D, AvatarDescription avatarDesc, PlayerIndex pIndex)
        {
            this.pIndex = pIndex;
            dev = draw2D.Device;

            sizeTotalX = (int)(dev.Viewport.Width / 6.399f);
            sizeTotalY = (int)(sizeTotalX / ((float)texBGTotal.Width / texBGTotal.Height));
            offsetTotalY = (int)(sizeTotalY * 0.1f);
            sizeAvatar = (int)(sizeTotalY * (0.73f / 0.8f));
            sizeDigitTotal = (int)(sizeTotalY * 0.75f);

            renderAvatar = RenderToTexture.CreateRenderTarget(dev, 1, SurfaceFormat.Rgb32, sizeAvatar, sizeAvatar);

            displayTotal = new DigitTexture(Color.Red, nbDigitsTotal, sizeDigitTotal, false);
            displayTotal.Update(total);

            sizeCurrentX = (int)((157.0f / 1920.0f) * dev.Viewport.Width) + 1;
            sizeCurrentY = (int)(sizeCurrentX / ((float)texBGCurrent.Width / texBGCurrent.Height));
            sizeDigitCurrent = (int)(sizeCurrentY * 0.75f);

            displayCurrent = new DigitTexture(Color.Red, nbDigitsCurrent, sizeDigitTotal, false);
            displayCurrent.Update(0);

            showCurrent = false;

            rectBonus = Rectangle.Empty;
            rectBonus.Height = sizeCurrentY;
            rectBonus.Width = (sizeCurrentY) * texBonus.Width / texBonus.Height;

            // ResetTotal needs displayTotal, which is created above. The box's rank-0 centre is at
            // 90% of the screen width and 15% of its height.
            ResetTotal();
            posTotalNoRank = new Vector2(draw2D.ScreenSize.X * 0.9f - sizeTotalX / 2, draw2D.ScreenSize.Y * 0.15f);

            finalRect = new Rectangle(0, 0, sizeTotalX, sizeTotalY);
        }

        /// <summary>
        /// Clears the total, rank position, popup, bonus and dunk mode; the rank returns to row 0
        /// at once, without animation.
        /// </summary>
        public void ResetTotal()
        {
            this.total = 0;
            ChangePositionRatio = 0;
            displayTotal.Update(total);
            rankValue = 0;
            showCurrent = false;
            showBonus = false;
            dunkMode = false;
        }

        /// <summary>
        /// Builds a new renderer and marks the avatar texture stale, so Render skips the avatar
        /// until ComputeTextures has drawn the loaded avatar. The camera sits 0.72 along -X at 85%
        /// of the avatar's height, looking along +X, with the avatar turned a quarter turn about Y.
        /// </summary>
        public void ChangeAvatar(AvatarDescription avatarDesc)
        {

            avatarTexIsUpToDate = false;
            avatar = new AvatarRenderer(avatarDesc, false);
            avatar.LightDirection = Vector3.Normalize(Vector3.UnitX * 1.00f + Vector3.UnitY * -1.50f);
            avatar.LightColor = Color.White.ToVector3() * 0.75f;
            float yAvatar = avatarDesc.Height * 0.85f;
            avatar.World = World;
            avatar.View = Matrix.CreateLookAt(new Vector3(-0.72f, yAvatar, 0), new Vector3(0, yAvatar, 0), Vector3.Up);
            avatar.Projection = Projection;
        }

        /// <summary>
        /// Distance maps linearly from Ball.Xlim.X to Ball.Xlim.Y onto 5 to 50 points, truncated;
        /// MathHelper.Lerp does not clamp, so distances outside the limits give scores outside that
        /// range. Example: halfway gives 27.5, so 27. A shot with no rebounds adds 25 more to the
        /// total, but the popup shows only the distance score, with the badge marking the bonus.
        /// </summary>
        public void Add(float distance, int rebounds, GameTime gameTime)
        {
            int score = (int)MathHelper.Lerp(
                MinScore, 50f,
                (distance - Ball.Xlim.X) / (Ball.Xlim.Y - Ball.Xlim.X));

            showBonus = (rebounds == 0);
            int bonus = showBonus ? 25 : 0;

            startTimeTotalPulse = gameTime.TotalGameTime.TotalSeconds;
            total = total + score + bonus;
            displayTotal.Update(total);
            displayCurrent.Update(score);
            showCurrent = true;
            UpdateDepthInfo_StartSuccess(gameTime);

            posCurrent = new Vector2(basketPos.X, basketPos.Y);
            alphaCurrent = 1.0f;
            UpdatePosBonus();
        }

        /// <summary>
        /// Centres the bonus badge under the popup, with its top 0.6 popup heights below the
        /// popup's centre.
        /// </summary>
        private void UpdatePosBonus()
        {
            rectBonus.X = (int)(posCurrent.X) - rectBonus.Width / 2;
            rectBonus.Y = (int)(posCurrent.Y + sizeCurrentY * 0.6f);

        }

        public void Update(GameTime gameTime, int rankWantedNew)
        {
            depthScoreBox = 0.5f;
            // A new target is taken only when no move is in progress (ratio 0). While the target
            // holds, rankValue follows SmoothStep from rankPrevious and the ratio advances. If the
            // target changes while the ratio is nonzero, the move restarts from the current
            // position with ratio 0, and the new target is taken on the next call.
            if (rankWantedNew != rankValue)
            {
                if (ChangePositionRatio == 0)
                {
                    rankWanted = rankWantedNew;
                    rankPrevious = rankValue;
                }
                if (rankWanted == rankWantedNew)
                {
                    rankValue = MathHelper.SmoothStep(rankPrevious, rankWanted, ChangePositionRatio);
                    ChangePositionRatio = Utils.incrementRatio(ChangePositionRatio, rankTransNbFrames);
                    // While moving, the box is layered at 0.4 going up to a lower rank and at 0.6
                    // going down, so boxes passing each other do not share a depth.
                    depthScoreBox += (rankWanted < rankPrevious) ? -0.1f : 0.1f;
                }
                else
                {
                    rankPrevious = rankValue;
                    ChangePositionRatio = 0;
                }
            }

            // anim is static, so each Score instance advances the same animation in its own
            // Update.
            if (avatar.IsLoaded)
            {
                anim.Update(gameTime.ElapsedGameTime, true);
            }

            if (showCurrent)
            {
                // The popup rises 0.125 pixels per millisecond, about 2 pixels per frame at 60
                // frames per second.
                posCurrent.Y += (float)gameTime.ElapsedGameTime.TotalMilliseconds * -0.125f;

                if (showBonus)
                    UpdatePosBonus();

                // Once the popup is 150 pixels above its start, alpha drops by 0.05 per call, so
                // it is hidden after about 18 to 19 more calls and its depth entry is disabled.
                if (basketPos.Y - posCurrent.Y > 150f)
                {
                    alphaCurrent -= 0.05f;
                    if (alphaCurrent < 0.1f)
                    {
                        showCurrent = false;
                        showBonus = false;
                        UpdateDepthInfo_EndSuccess();
                    }
                }
            }

            if (startTimeTotalPulse != -1)
            {
                if (gameTime.TotalGameTime.TotalSeconds > startTimeTotalPulse + nbSec_ScorePulse)
                {
                    startTimeTotalPulse = -1;
                }
                else
                {
                    for (int i = 0; i < nbDigitsTotal; i++)
                    {
                        // u makes three full cosine cycles over 1.5 s; v = (cos u + 1)/2 runs from
                        // 1 to 0 and back, and the size is 0.75 + 0.25v. Example: at 0.25 s, u =
                        // π, so v = 0, giving 75% size and blend factor 0. Every digit gets the
                        // same values.
                        float u = (float)(gameTime.TotalGameTime.TotalSeconds - startTimeTotalPulse) * (3 * MathHelper.TwoPi) / nbSec_ScorePulse;
                        float v = (float)Math.Cos(u);
                        v++;
                        v *= 0.5f;
                        scorePulseColorScale[i] = v;
                        v *= 0.25f;
                        v += 0.75f;
                        scorePulseScale[i] = v;
                    }
                }

            }
            else
            {
                // With no pulse running, digits draw at full size and full blend factor.
                for (int i = 0; i < nbDigitsTotal; i++)
                {
                    scorePulseScale[i] = 1.0f;
                    scorePulseColorScale[i] = 1.0f;
                }
            }
        }

        /// <summary>
        /// Hides the popup and badge at once, without the fade.
        /// </summary>
        public void DiscardCurrent()
        {
            showCurrent = false;
            showBonus = false;
        }

        public void ComputeTextures()
        {

            if (avatar.IsLoaded)
                ComputeAvatarTexture();
        }

        /// <summary>
        /// Draws the avatar with the shared pose and expression into renderAvatar on a black
        /// background, then restores the default render target and keeps the result as texAvatar.
        /// </summary>
        private void ComputeAvatarTexture()
        {
            dev.SetRenderTarget(0, renderAvatar);
            dev.Clear(Color.Black);

            avatar.Draw(anim.BoneTransforms, expression);

            dev.SetRenderTarget(0, null);

            texAvatar = renderAvatar.GetTexture();

            avatarTexIsUpToDate = true;

        }

        /// <summary>
        /// This player's popup takes depth 0 and each other popup still shown gets 0.2 more, so a
        /// new popup gets a depth apart from the older ones still on screen.
        /// </summary>
        private void UpdateDepthInfo_StartSuccess(GameTime gameTime)
        {
            int indexP = (int)pIndex;
            DepthInfo[indexP].enabled = true;
            DepthInfo[indexP].startTime = gameTime.TotalGameTime.TotalSeconds;
            DepthInfo[indexP].depth = 0;
            for (int i = 0; i < Player.MaxPlayers; i++)
            {
                if (i != (int)pIndex && DepthInfo[i].enabled)
                    DepthInfo[i].depth += 0.2f;
            }
        }

        private void UpdateDepthInfo_EndSuccess()
        {
            DepthInfo[(int)pIndex].enabled = false;
        }

        bool dunkMode = false;
        public bool DunkMode { get { return dunkMode; } }

        /// <summary>
        /// Shows index1to4 instead of the total, which Render draws as texP followed by the last
        /// digit texture. It also puts the box at rank 0 without animation and stops the pulse;
        /// ResetTotal leaves this mode.
        /// </summary>
        public void EnableDunkMode(int index1to4)
        {
            dunkMode = true;
            displayTotal.Update(index1to4);
            if (rankValue != 0)
                rankValue = 0;
            if (ChangePositionRatio != 0)
                ChangePositionRatio = 0;

            for (int i = 0; i < nbDigitsTotal; i++)
            {
                scorePulseScale[i] = 1.0f;
                scorePulseColorScale[i] = 1.0f;
            }
        }

        Vector2 posTotalNoRank;
        Rectangle finalRect;
        public void Render(
            SpriteBatch spriteBatch,
            Vector2 screenSize
            ,
            Matrix camViewMat,
            Matrix camProjMat)
        {

            // The box centre moves down one box height plus gap per rank; e.g. rank 1.5 with a
            // 100-high box and a 10 gap moves it 165 pixels.
            posTotal = posTotalNoRank + Vector2.UnitY * rankValue * (sizeTotalY + offsetTotalY);

            finalRect.X = (int)posTotal.X - sizeTotalX / 2;
            finalRect.Y = (int)posTotal.Y - sizeTotalY / 2;


            // The avatar square sits at the left end of the box, inset from the left and top by
            // half the difference between box height and avatar size.
            itemRect.X = finalRect.X + (sizeTotalY - sizeAvatar) / 2;
            itemRect.Y = finalRect.Y + (sizeTotalY - sizeAvatar) / 2;
            itemRect.Width = sizeAvatar;
            itemRect.Height = sizeAvatar;

            // The background goes 0.1 deeper than the avatar and digits.
            spriteBatch.Draw(texBGTotal, finalRect, null, color, 0, Vector2.Zero, SpriteEffects.None, depthScoreBox + 0.1f);

            if (avatarTexIsUpToDate)
                spriteBatch.Draw(texAvatar, itemRect, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, depthScoreBox);

            itemRect.Width = sizeDigitTotal;
            itemRect.Height = sizeDigitTotal;
            // The first digit starts 1.1 digit widths right of the avatar's left edge, and each
            // next digit one digit width further.
            itemRect.X = itemRect.X + (int)(sizeDigitTotal * 1.1f);

            itemRect.Y = (int)posTotal.Y - sizeDigitTotal / 2;

            for (int i = 0; i < nbDigitsTotal; i++)
            {
                itemRectCenter.X = itemRect.Center.X; itemRectCenter.Y = itemRect.Center.Y;
                itemRectOrigin.X = displayTotal.Textures[i].Width / 2;
                itemRectOrigin.Y = displayTotal.Textures[i].Height / 2;

                // Each digit is drawn about its centre, scaled to fit the slot width and
                // multiplied by the pulse, so a shrinking digit stays centred in its slot.
                float ratioDim = (float)itemRect.Width / displayTotal.Textures[i].Width;
                // In dunk mode the first digit is skipped and the second is replaced by texP.
                if (!dunkMode || i >= 1)
                {
                    spriteBatch.Draw(
                        (dunkMode && i == 1) ? texP : displayTotal.Textures[i],
                        itemRectCenter,
                        null,
                        Utils.LerpColor(Color.White, color, scorePulseColorScale[i]),
                        0,
                        itemRectOrigin,
                        ratioDim * scorePulseScale[i],
                        SpriteEffects.None,
                        depthScoreBox);
                }

                itemRect.X = itemRect.X + sizeDigitTotal;
            }

            if (showCurrent)
            {
                // Depth comes from UpdateDepthInfo_StartSuccess; the popup background sits 0.1
                // deeper.
                float depthCurrent = DepthInfo[(int)pIndex].depth;

                colorCurrent = new Color(color, alphaCurrent);
                rectCurrent.X = (int)(posCurrent.X) - sizeCurrentX / 2;
                rectCurrent.Y = (int)(posCurrent.Y) - sizeCurrentY / 2;
                rectCurrent.Width = sizeCurrentX;
                rectCurrent.Height = sizeCurrentY;

                spriteBatch.Draw(texBGCurrent, rectCurrent, null, colorCurrent, 0, Vector2.Zero, SpriteEffects.None, depthCurrent + 0.1f);

                // The plus sign and two digits, three glyphs in all, are centred on posCurrent by
                // starting 1.5 glyph widths left of it; e.g. 40-pixel glyphs start 60 pixels to
                // the left.
                itemRect.X = (int)((posCurrent.X) - sizeDigitCurrent * (((float)nbDigitsCurrent + 1) / 2f));
                itemRect.Y = (int)(posCurrent.Y) - sizeDigitCurrent / 2;
                itemRect.Width = sizeDigitCurrent;
                itemRect.Height = sizeDigitCurrent;

                spriteBatch.Draw(DigitTexture.texPlus, itemRect, null, colorCurrent, 0, Vector2.Zero, SpriteEffects.None, depthCurrent);
                itemRect.X = itemRect.X + sizeDigitCurrent;

                for (int i = 0; i < nbDigitsCurrent; i++)
                {
                    spriteBatch.Draw(displayCurrent.Textures[i], itemRect, null, colorCurrent, 0, Vector2.Zero, SpriteEffects.None, depthCurrent);
                    itemRect.X = itemRect.X + sizeDigitCurrent;
                }

                if (showBonus)
                {
                    spriteBatch.Draw(texBonus, rectBonus, null, colorCurrent, 0, Vector2.Zero, SpriteEffects.None, depthCurrent);
                }
            }
        }


    }



}
