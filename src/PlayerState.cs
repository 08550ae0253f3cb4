/*
 * Tracks one player's game phase, remembers the previous phase, and owns the avatar's position and
 * rotations. Transition stores a start and an end point and switches to TRANSITION. Update then
 * walks the avatar toward the end each frame and, on arrival, switches to the phase given to
 * Transition. Outside a transition, Update sets menu-facing rotations from the player index.
 */
using Microsoft.Xna.Framework;
using System;

namespace Basket
{
    public class PlayerState
    {
        public enum ID { INIT, CHOOSING, SHOOTING, WATCHING_SHOT, TRANSITION, END_GAME, END_TURN }
        private ID current, previous;
        public ID Current { get { return current; } }
        public ID Previous { get { return previous; } }
        /// <summary>
        /// Only INIT and END_GAME count as not playing; every other phase, TRANSITION included,
        /// counts as playing.
        /// </summary>
        public bool IsPlaying { get { return current != ID.INIT && current != ID.END_GAME; } }

        public bool JoinMulti, JoinMultiReady;

        PlayerIndex Index;
        /// <summary>
        /// Starts in CHOOSING with previous equal to current, so Previous has a value before any
        /// ChangeTo.
        /// </summary>
        public PlayerState(PlayerIndex Index)
        {
            this.current = ID.CHOOSING;
            this.previous = ID.CHOOSING;
            this.Index = Index;
            this.JoinMulti = false;
            this.JoinMultiReady = false;
        }

        /// <summary>
        /// Records the outgoing phase before switching, so Previous is always the phase that came
        /// before the latest ChangeTo.
        /// </summary>
        public void ChangeTo(ID newState)
        {
            previous = current;
            current = newState;
        }

        Vector3 avatarPos, avatarStartPos, avatarEndPos;
        ID stateAfterTransition;

        Vector3 rotations = Vector3.Zero;
        public void Update(GameTime gameTime, bool isAvatarLoaded, bool shouldUpdateAvatarPos, Vector3 newAvatarPos)
        {
            // A position supplied by the caller is applied first, so any transition step this
            // frame starts from it.
            if (shouldUpdateAvatarPos)
                AvatarPos = newAvatarPos;

            // Movement waits for Player.AllAvatarLoaded; until then, a player in TRANSITION takes
            // the menu-rotation branch below instead.
            if (current == ID.TRANSITION && Player.AllAvatarLoaded)
            {
                // Each step moves 0.07 units along the start-to-end direction per 1/60 s of
                // elapsed game time; at 30 fps (elapsed 1/30 s) the step is 0.14.
                var d = Vector3.Normalize(avatarEndPos - avatarStartPos) * 0.07f * (float)gameTime.ElapsedGameTime.TotalSeconds * /*fake fps adaptation */60;
                var p1 = avatarPos + d;
                // Arrival is judged on X only. If the sign of the X distance to the end would
                // change or become zero after this step, the avatar snaps to the end and the
                // stored next phase begins.
                if (Math.Sign(avatarEndPos.X - avatarPos.X) == Math.Sign(avatarEndPos.X - p1.X))
                {
                    avatarPos = p1;
                }
                else
                {
                    avatarPos = avatarEndPos;
                    ChangeTo(stateAfterTransition);
                }
                // Rotation is 0 when the avatar moves toward negative X and π otherwise.
                rotations.Y = d.X < 0 ? 0 : MathHelper.Pi;
            }
            else
            {
                // Rotations in main menu
                if (ChooseAvatar.Enabled)
                {
                    if(ChooseAvatar.Type == ChooseAvatar.TypeValue.Solo)
                    {
                        rotations.Y = MathHelper.Pi * 0.15f;
                    }
                    else
                    {
                        // In multiplayer the four avatars are turned symmetrically: players One
                        // and Four by ±π/5, and Two and Three by ±0.075π.
                        switch (Index)
                        {
                            case PlayerIndex.One:
                                rotations.Y = MathHelper.Pi / 5;
                                break;
                            case PlayerIndex.Two:
                                rotations.Y = MathHelper.Pi * 0.075f;
                                break;
                            case PlayerIndex.Three:
                                rotations.Y = -MathHelper.Pi * 0.075f;
                                break;
                            case PlayerIndex.Four:
                                rotations.Y = -MathHelper.Pi / 5;
                                break;
                        }
                    }
                }
                else if (!Managers.dunk.Enabled)
                {
                    rotations.Y = 0;
                }
            }
        }

        public Vector3 AvatarTransitionEndPos
        {
            get { return avatarEndPos; }
        }
        /// <summary>
        /// Shifts the start and current X together while keeping the end, so the direction of the
        /// remaining walk is recomputed from the new start.
        /// </summary>
        public void AvatarTransitionStartPosOffsetX(float value)
        {
            avatarStartPos.X += value;
            avatarPos.X += value;
        }
        public Vector3 AvatarPos
        {
            get { return avatarPos; }
            set { avatarPos = value; }
        }

        public Vector3 Rotations
        {
            get { return rotations; }
        }
        public float RotationX
        {
            get { return rotations.X; }
            set { rotations.X = value; }
        }
        public float RotationY
        {
            get { return rotations.Y; }
            set { rotations.Y = value; }
        }
        public float RotationZ
        {
            get { return rotations.Z; }
            set { rotations.Z = value; }
        }
        public void ResetRotations()
        {
            rotations = Vector3.Zero;
        }

        public void Transition(ID stateAfterTransition, Vector3 startPos, Vector3 endPos)
        {
            avatarStartPos = startPos;
            avatarEndPos = endPos;
			avatarPos = avatarStartPos;
			this.stateAfterTransition = stateAfterTransition;
            ChangeTo(ID.TRANSITION);
        }

        /// <summary>
        /// A transition can always be skipped; a shot being watched can be skipped only once the
        /// ball has hit the floor at least once.
        /// </summary>
        public bool Skippable(int ballFloorRebounds)
        {
            switch (current)
            {
                case ID.TRANSITION:
                    return true;
                case ID.WATCHING_SHOT:
                    return ballFloorRebounds > 0;
                default:
                    return false;
            }
        }

        public bool DrawTraj
        {
            get
            {
                switch (Current)
                {
                    case ID.CHOOSING:
                    case ID.SHOOTING:
                    case ID.WATCHING_SHOT:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}
