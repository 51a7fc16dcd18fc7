/*
 * Attaches a sword to a hero. It copies the owner's sprite animations onto its own tile with a
 * sword texture, and it sprays fire particles along blade edges that it reads from the texture
 * pixels. StartAttack chooses the move for each combo step from attackState, the button press and
 * the presses recorded so far. Update runs every frame and drives, in order: the tile, the
 * launcher shell, special animations, the fire projectile, particles, hit checks and finishing.
 * The methods share attackState, curAttackAnim, isAttacking, hurtWithCurrentAnim and lastFrame.
 * The constructor loads the tile and extracts edges before the mask is created and registered with
 * Terrain.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using Wimbledon;
using System.Xml.Linq;

namespace Invasion
{
    /// <summary>
    /// A combo weapon whose moves depend on the combo step, the press type, whether block is held
    /// and how far ObjectLayer.comboUnlocked has progressed.
    /// </summary>
    public class Sword : SyncedWeapon
    {
        /// <summary>
        /// The blade edge for one animation frame: edge pixel positions relative to the frame, and
        /// a direction fitted through them.
        /// </summary>
        public struct FrameEdgeData
        {
            public List<Vector2> EdgePoints;
            public Vector2 EdgeDirection;
        }

        protected LauncherShell shell;
        /// <summary>
        /// Holds one press per combo step, stored at index attackState - 1 by StartAttack; later
        /// steps read earlier entries to allow or refuse a move.
        /// </summary>
        protected ButtonPress[] alternateList;
        /// <summary>
        /// Indexed [animation][frame] in the same order as tile.Animations, so the tile's CurAnim
        /// and CurFrame pick the edge of the frame being drawn.
        /// </summary>
        protected List<FrameEdgeData>[] SwordEdges;
        protected List<FrameEdgeData>[] SwordEdgesReverse;
        protected CustomParticleSystem fireChargeOne;
        protected CustomParticleSystem fireChargeTwo;
        protected CustomParticleSystem fireChargeThreeProj;
        protected CustomParticleSystem fireChargeFour;
        protected CustomParticleSystem explosionProj;
        protected RectangleF projRect;
        protected RectangleF enemyRect;
        protected RectangleF slamRect;
        protected RectangleF flipRect;
        protected RectangleF slideRect;
        /// <summary>
        /// Time since the projectile exploded, in timeDelta units; the explosion keeps emitting
        /// particles while this is under 50.
        /// </summary>
        protected float explosionCounter;
        /// <summary>
        /// Time spent in the final combo; once it passes 100, the looping animation is allowed to
        /// end.
        /// </summary>
        protected float finalComboCounter;
        /// <summary>
        /// Marks the explosion phase, which lies within the span where activeProj is true.
        /// </summary>
        protected bool projExploded;
        /// <summary>
        /// True from launch until the projectile leaves the screen or its explosion ends; while
        /// set, ShootProjectile does nothing.
        /// </summary>
        protected bool activeProj;

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            // Only the sword tile and the particle systems receive the new value; the getter still
            // reads the base value.
            set
            {
                tile.Visible = value;
                fireChargeOne.Visible = value;
                fireChargeTwo.Visible = value;
                fireChargeThreeProj.Visible = value;
                explosionProj.Visible = value;
            }
        }

        /// <summary>
        /// Holds the attack open in two cases: attackState 4 with curAttackAnim 1, and the grenade
        /// launcher while it still plays in reverse, so Update can start the forward pass and
        /// launch the shell before Finish runs.
        /// </summary>
        public override bool CanFinishAttack
        {
            get
            {
                if(attackState == 4)
                {
                    if(curAttackAnim == 1)
                    {
                        return false;
                    }
                }

                if (owner.IsAnim(Ninja.anim_GrenadeLauncher) && owner.Tile.CurrentAnimation.Reverse)
                {
                    return false;
                }

                return base.CanFinishAttack;
            }
        }

        /// <summary>
        /// A plain cast, so an owner that is not a Ninja throws InvalidCastException here.
        /// </summary>
        protected Ninja coatOwner
        {
            get
            {
                return (Ninja)owner;
            }
        }

        public override int FinalAttackState
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Builds the tile and effects first, then creates a 32x48 mask, marks it inactive and
        /// registers it with Terrain so UpdateMask and the collision checks can move it.
        /// </summary>
        public Sword(BasicHero ownerCharacter)
            : base(ownerCharacter)
        {
            LoadSwordTile();
            
            mask = new RectangleTerrain(100, new Vector2(32,48));
            mask.IsActive = false;
            mask.Name = "Sword";

            projExploded = false;

            projRect = new RectangleF(0, 0, 4, 4);
            slamRect = new RectangleF(0, 0, 32, 80);
            flipRect = new RectangleF(0, 0, 64, 64);
            slideRect = new RectangleF(0, 0, 48, 24);

            alternateList = new ButtonPress[4];
            shell = new LauncherShell(ownerCharacter);

            Terrain.AddCollisionObject(mask);
            strength = 1;
        }

        /// <summary>
        /// Creates the sword tile on the owner's tile layer, gives it the owner's animations with
        /// the sword texture, tunes a few frames, records the four combo animations, extracts blade
        /// edges and loads the particle effects.
        /// </summary>
        public void LoadSwordTile()
        {
            tile = new Tile(owner.ObjectLayer.TileLayer);
            tile.Animate = false;
            owner.ObjectLayer.TileLayer.AddTile(tile);

            string texName = "coatninjasword.png";
            // The Gamepad1 player gets a different sword texture; the particle systems below
            // follow the same rule.
            if(owner.PlayerDevice == PlayerDevice.Gamepad1)
            {
                texName = "coatninjaswordred.png";
            }
            Texture2D swordTexture = SceneManager.Media.CreateTexture2DFromFile(texName); 

            // CloneInfo copies the owner's animations, so the sword frames match the body frames
            // one to one; the loop then moves every frame onto the sword texture.
            tile.CloneInfo(owner.Tile);
            foreach (FrameAnimation anim in tile.Animations)
            {
                foreach (Frame f in anim.Frames)
                {
                    f.Texture = swordTexture;
                }
            }
            // Per-frame offset, width and texture coordinate tweaks for these particular
            // animations, so the sword art lines up with the body.
            tile.Animations[28].AddDeviation(new Vector2(0, 1));
            tile.Animations[29].AddDeviation(new Vector2(0, 1));

            {
                tile.Animations[3].Frames[1].Width = 63;
                tile.Animations[3].Frames[1].TextureCoordinate = new Vector2(65, 64);
                tile.Animations[3].Frames[1].Deviation = new Vector2(1, 0);
                tile.Animations[3].Frames[2].TextureCoordinate = new Vector2(129, 64);
                tile.Animations[3].Frames[2].Width = 63;
                tile.Animations[3].Frames[2].Deviation = new Vector2(1, 0);

                tile.Animations[2].Frames[1].Width = 63;
                tile.Animations[2].Frames[1].TextureCoordinate = new Vector2(65, 64);
                tile.Animations[2].Frames[1].Deviation = new Vector2(tile.Animations[2].Frames[1].Deviation.X -1, 0);
                tile.Animations[2].Frames[2].TextureCoordinate = new Vector2(129, 64);
                tile.Animations[2].Frames[2].Width = 63;
                tile.Animations[2].Frames[2].Deviation = new Vector2(tile.Animations[2].Frames[2].Deviation.X - 1, 0);
            }

            // The four combo animations are every second id from anim_StrikeOne: StrikeOne, +2, +4
            // and +6. curAttackAnim indexes this array.
            attackAnims = new int[4];
            for (int i = 0; i < 4; i++)
            {
                attackAnims[i] = Ninja.anim_StrikeOne + i * 2;
            }

            // Must run after the texture swap and the frame tweaks, because it reads tile.Texture
            // and each frame's final coordinates and size.
            ExtractSwordEdgePoints();

            string configStr = StringHelper.Home + "Effects\\swordCombo1.xml";
            // Each effect loads its settings from XML and is reinitialized. AutoAdding is turned
            // off so particles appear only when code adds them. This charge's duration is cut to
            // an eighth, and the second charge's to half.
            fireChargeOne = new CustomParticleSystem(SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, "Sword_FireCharge");
            {
                XElement root = WimbledonGlobal.GetRootNode(configStr);
                fireChargeOne.Import(root);
                fireChargeOne.Reinitialize();
                fireChargeOne.Pos = Vector2.Zero;
                fireChargeOne.AutoAdding = false;
                fireChargeOne.Depth = 2;
                fireChargeOne.Settings.Duration = new TimeSpan(fireChargeOne.Settings.Duration.Ticks / 8);
                if (owner.PlayerDevice == PlayerDevice.Gamepad1) { fireChargeOne.Settings.TextureName = "firepurple.png"; }
            }
            configStr = StringHelper.Home + "Effects\\swordCombo2.xml";
            fireChargeTwo = new CustomParticleSystem(SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, "Sword_FireCharge");
            {
                XElement root = WimbledonGlobal.GetRootNode(configStr);
                fireChargeTwo.Import(root);
                fireChargeTwo.Reinitialize();
                fireChargeTwo.Pos = Vector2.Zero;
                fireChargeTwo.AutoAdding = false;
                fireChargeTwo.Depth = 2;
                fireChargeTwo.Settings.Duration = new TimeSpan(fireChargeTwo.Settings.Duration.Ticks / 2);
                if (owner.PlayerDevice == PlayerDevice.Gamepad1) { fireChargeTwo.Settings.TextureName = "firepurple.png"; }
            }
            configStr = StringHelper.Home + "Effects\\explosionfire.xml";
            explosionProj = new CustomParticleSystem(SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 1, owner.Name + "sword_explosion");
            {
                XElement root = WimbledonGlobal.GetRootNode(configStr);
                explosionProj.Import(root);
                explosionProj.Reinitialize();
                explosionProj.Pos = Vector2.Zero;
                explosionProj.AutoAdding = false;
                explosionProj.Settings.Gravity = Vector3.Zero;
                explosionProj.Depth = 2;
                // The explosion system joins the scene here; the other three join together at the
                // end of the method.
                this.SceneManager.AddLayer(explosionProj);
                if (owner.PlayerDevice == PlayerDevice.Gamepad1) { explosionProj.Settings.TextureName = "firepurple.png"; }
            }
            configStr = StringHelper.Home + "Effects\\swordCombo3shot.xml";
            fireChargeThreeProj = new CustomParticleSystem(SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, "Sword_FireCharge");
            {
                XElement root = WimbledonGlobal.GetRootNode(configStr);
                fireChargeThreeProj.Import(root);
                fireChargeThreeProj.Reinitialize();
                fireChargeThreeProj.Pos = Vector2.Zero;
                fireChargeThreeProj.AutoAdding = false;
                if (owner.PlayerDevice == PlayerDevice.Gamepad1) { fireChargeThreeProj.Settings.TextureName = "firepurple.png"; }
                fireChargeThreeProj.Depth = 2;
            }

            this.SceneManager.AddLayer(fireChargeOne);
            this.SceneManager.AddLayer(fireChargeTwo);
            this.SceneManager.AddLayer(fireChargeThreeProj);
        }

        /// <summary>
        /// Scans every frame of every animation for grey, visible pixels and stores them with a
        /// fitted direction in SwordEdges, so AddParticlesToSword can emit along the blade without
        /// reading texture data each frame.
        /// </summary>
        protected void ExtractSwordEdgePoints()
        {
            SwordEdges = new List<FrameEdgeData>[tile.Animations.Count];
            FrameEdgeData data;

            Color[] colors = tile.Owner.SceneManager.Media.GetTextureData(tile.Texture);

            for (int i = 0; i < tile.Animations.Count; i++)
            {
                SwordEdges[i] = new List<FrameEdgeData>();

                for (int n = 0; n < tile.Animations[i].NumFrames; n++)
                {
                    data = new FrameEdgeData();
                    data.EdgePoints = new List<Vector2>();

                    uint topCoord = (uint)(tile.Animations[i].Frames[n].TextureCoordinate.Y);
                    uint bottomCoord = topCoord + (uint)(tile.Animations[i].Frames[n].Height);

                    uint leftCoord = (uint)(tile.Animations[i].Frames[n].TextureCoordinate.X);
                    uint rightCoord = leftCoord + (uint)(tile.Animations[i].Frames[n].Width);
                    // Both bounds are exclusive, so the scan stays within the frame's height and
                    // width.
                    for (uint y = topCoord; y < bottomCoord; y++)
                    {
                        // Texture data is one row-major array, so a pixel's index is x + y *
                        // width; in a 256-wide texture, pixel (70, 64) is 70 + 16384 = 16454.
                        uint yOffsetTexture = (uint)(y * tile.Texture.Width);
                        for (uint x = leftCoord; x < rightCoord; x++)
                        {
                            uint reference = x + yOffsetTexture;
                            // A pixel counts as blade when its red, green and blue are equal and
                            // it is not fully transparent, so coloured body pixels are skipped.
                            if (((colors[reference].R == colors[reference].G) &&
                                (colors[reference].R == colors[reference].B) && (colors[reference].A > 0)))
                            {
                                // Points are stored relative to the frame's top-left corner, in
                                // row order from top to bottom and left to right;
                                // AddParticlesToSword samples them in this order.
                                data.EdgePoints.Add(new Vector2(x - leftCoord, y - topCoord));
                            }
                        }
                    }

                    // The fitted direction later sets the spray direction of the sword particles.
                    data.EdgeDirection = MathFunctions.FindSlopeOfPointSet(data.EdgePoints.ToArray());
                    // Logs each frame's slope to the console while the sword loads.
                    Console.WriteLine(string.Format("ExtractSwordEdgePoints  Anim: {0} Frame: {1}  Slope: ({2},{3})\n",
                        i, n, data.EdgeDirection.X, data.EdgeDirection.Y));
                    SwordEdges[i].Add(data);
                }
            }
        }

        /// <summary>
        /// Same scan as ExtractSwordEdgePoints, but it fills SwordEdgesReverse, walks rows from the
        /// bottom up and measures x from the frame's right edge.
        /// </summary>
        protected void ExtractSwordEdgePointsReverse()
        {
            SwordEdgesReverse = new List<FrameEdgeData>[tile.Animations.Count];
            FrameEdgeData data;

            Color[] colors = tile.Owner.SceneManager.Media.GetTextureData(tile.Texture);

            for (int i = 0; i < tile.Animations.Count; i++)
            {
                SwordEdgesReverse[i] = new List<FrameEdgeData>();

                for (int n = 0; n < tile.Animations[i].NumFrames; n++)
                {
                    data = new FrameEdgeData();
                    data.EdgePoints = new List<Vector2>();

                    int topCoord = (int)(tile.Animations[i].Frames[n].TextureCoordinate.Y);
                    int bottomCoord = topCoord + tile.Animations[i].Frames[n].Height;

                    int leftCoord = (int)(tile.Animations[i].Frames[n].TextureCoordinate.X);
                    int rightCoord = leftCoord + tile.Animations[i].Frames[n].Width;
                    // This loop walks upward from the frame's last row to its top row.
                    for (int y = bottomCoord-1; y >= topCoord; y--)
                    {
                        int yOffsetTexture = y * tile.Texture.Width;
                        for (int x = leftCoord; x < rightCoord; x++)
                        {
                            int reference = x + yOffsetTexture;
                            if (((colors[reference].R == colors[reference].G) &&
                                (colors[reference].R == colors[reference].B) && (colors[reference].A > 0)))
                            {
                                // Here x is taken relative to the frame's right edge, so every
                                // stored x is negative.
                                data.EdgePoints.Add(new Vector2(x - rightCoord, y - topCoord));
                            }
                        }
                    }

                    data.EdgeDirection = MathFunctions.FindSlopeOfPointSet(data.EdgePoints.ToArray());
                    Console.WriteLine(string.Format("ExtractSwordEdgePoints  Anim: {0} Frame: {1}  Slope: ({2},{3})\n",
                        i, n, data.EdgeDirection.X, data.EdgeDirection.Y));
                    SwordEdgesReverse[i].Add(data);
                }
            }
        }

        /// <summary>
        /// Damage for the current hit. It starts from strength (1 from the constructor) and adds 1
        /// above charge level 1; flip, shoryuken and the state-2 slam return early with a bonus.
        /// For example, strength 1, charge 2 and sliding give 1 + 1 + 2 = 4.
        /// </summary>
        protected override float FindFinalStrength()
        {
            float result = strength;

            if (owner.ChargeLevel > 1)
            {
                result += 1;
            }

            if (owner.IsAnim(Ninja.anim_Flip))
            {
                return result + 1;
            }
            else if (owner.IsAnim(Ninja.anim_FinalCombo))
            {
                // The final combo ignores the running total: charge 1 gives (4 - 1) * 10 = 30, and
                // charge 3 gives 10.
                return (4 - owner.ChargeLevel) * 10;
            }
            else if (owner.IsAnim(Ninja.anim_Shoryuken))
            {
                return result + 2;
            }
            else if (AttackAnim == 3 && attackState == 2)
            {
                return result + 2;
            }

            // The slide bonus applies only when none of the animation cases above has returned.
            if (owner.States.Contains(State.Slide))
            {
                result += 2;
            }

            return result;
        }

        /// <summary>
        /// Emits fire particles from every eighth edge point of the sword's current frame. The
        /// particles move perpendicular to the blade, and the system used depends on the owner's
        /// charge level.
        /// </summary>
        protected void AddParticlesToSword()
        {
            if (owner.IsAnim(Ninja.anim_ShoulderBarge)) return;
            
            int currentAnim = tile.CurAnim;
            int currentFrame = tile.CurrentAnimation.CurFrame;
            Vector2 slope = SwordEdges[currentAnim][currentFrame].EdgeDirection;
            Vector2 perp = MathFunctions.Perpendicular(slope);
            // Scales the perpendicular to length 30 so it can serve as the particle velocity.
            perp *= 30;

            int index = 0;
            int spacing = 8;
            foreach (Vector2 point in SwordEdges[currentAnim][currentFrame].EdgePoints)
            {
                index++;
                // Because index rises before the test, the 8th, 16th, 24th and later points are
                // used, which is zero-based positions 7, 15 and so on.
                if(index % spacing == 0)
                {
                    float x = point.X;
                    if(!owner.FaceRight)
                    {
                        // Facing left mirrors the point across a 64-pixel span; a point at x = 10
                        // is drawn at 54.
                        x = 64 - point.X;
                    }
                    Vector3 draw = new Vector3(owner.Pos.X + tile.Pos.X + x, owner.Pos.Y + tile.Pos.Y + point.Y, 0);
                    // Charge 1 uses the first fire system and charges 2 and 3 use the second;
                    // other levels emit nothing.
                    if (owner.ChargeLevel == 1)
                    {
                        fireChargeOne.AddParticle(draw, new Vector3(perp.X, perp.Y, 0));
                    }
                    if (owner.ChargeLevel == 2 || owner.ChargeLevel == 3)
                    {
                        fireChargeTwo.AddParticle(draw, new Vector3(perp.X, perp.Y, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Starts the fire projectile at the owner's centre unless one is already active.
        /// CheckProjectile then moves it, tests for hits and ends it.
        /// </summary>
        protected void ShootProjectile()
        {
            if (activeProj) return;
            activeProj = true;
            SetDefaultProjRect();
            fireChargeThreeProj.AutoAdding = true;
            fireChargeThreeProj.Pos = owner.CentrePos;
            // Keeps the horizontal gravity's size but sets its sign from the facing direction.
            // CheckProjectile also uses this value as the flight speed.
            fireChargeThreeProj.Settings.Gravity = new Vector3(Math.Abs(fireChargeThreeProj.Settings.Gravity.X) * (owner.FaceRight ? 1 : -1), fireChargeThreeProj.Settings.Gravity.Y, 0);
            
        }

        /// <summary>
        /// In state 4 it plays the final-attack sound; otherwise it plays one of the numbered grunt
        /// sounds at random.
        /// </summary>
        protected void PlaySound()
        {
            if(attackState == 4)
            {
                SoundEngine.PlaySound("herofinalattack");
                return;
            }

            SoundEngine.PlaySound("herogrunt" + Gus.NextInt(1, 3));
        }

        /// <summary>
        /// Picks the move for this combo step. Special branches start their own animation and
        /// return without calling the base attack; every other case plays a sound and falls through
        /// to base.StartAttack.
        /// </summary>
        protected override void StartAttack(ButtonPress press)
        {
            if (owner.IsDead)
            {
                return;
            }

            // Expects attackState between 1 and 4, since alternateList has four entries indexed
            // from 0.
            alternateList[attackState - 1] = press;

            // First step, alternate press with block held: needs comboUnlocked of at least 5, then
            // calls owner.SetFlip(false) and marks the attack active.
            if(attackState == 1 && press == ButtonPress.Alternate && owner.Controls["block", true])
            {
                if(ObjectLayer.comboUnlocked < 5)
                {
                    return;
                }
                owner.SetFlip(false);
                hurtWithCurrentAnim = false;
                isAttacking = true;
                PlaySound();
                return;
            }

            if(attackState == 1)
            {
                // An alternate first press starts a shoulder barge only while running; otherwise
                // the press does nothing.
                if(press == ButtonPress.Alternate)
                {
                    if (owner.IsAnim(Ninja.anim_Run))
                    {
                        coatOwner.SetShoulderBarge();
                        SetAttack(Ninja.anim_ShoulderBarge);
                    }
                    return;
                }
                else if(press == ButtonPress.None)
                {
                    // First step with block held: needs comboUnlocked of at least 7. The grenade
                    // launcher animation starts reversed from its reset state, and Update launches
                    // the shell when that reverse pass finishes.
                    if (owner.Controls["block", true])
                    {
                        if (ObjectLayer.comboUnlocked < 7)
                        {
                            return;
                        }
                        SetAttack(Ninja.anim_GrenadeLauncher);
                        owner.Tile.CurrentAnimation.Reverse = true;
                        owner.Tile.CurrentAnimation.Reset();
                        return;
                    }
                }
            }
            else if(attackState == 2)
            {
                // Second step, alternate press: switches to the fourth combo animation. Update
                // then runs CheckSlam past frame 3, and FindFinalStrength adds 2 for it.
                if (press == ButtonPress.Alternate)
                {
                    int old = curAttackAnim;
                    curAttackAnim = 3;
                    if (old != curAttackAnim)
                    {
                        // Clears the hit flag only when the animation actually changes, so enemies
                        // can be hit again by the new move.
                        hurtWithCurrentAnim = false;
                    }
                    owner.SetAnimation(attackAnims[curAttackAnim]);
                    isAttacking = true;
                    lastFrame = 0;
                    SoundEngine.PlaySound("herofinalattack");
                    UpdateTile();

                    return;
                }
            }
            else if(attackState == 3)
            {
                if(press == ButtonPress.None)
                {
                    // A normal third press is refused if the second press was alternate.
                    if(alternateList[1] == ButtonPress.Alternate)
                    {
                        return;
                    }
                    int old = curAttackAnim;
                    curAttackAnim = 1;
                    if (old != curAttackAnim)
                    {
                        hurtWithCurrentAnim = false;
                    }
                    owner.SetAnimation(attackAnims[curAttackAnim]);
                    isAttacking = true;
                    lastFrame = 0;
                    UpdateTile();
                    // The normal third press plays the second combo animation and puts the owner
                    // into a slide, which CheckCollision and FindFinalStrength treat specially.
                    coatOwner.SetSlide();
                    PlaySound();
                    return;
                }
                else if(press == ButtonPress.Alternate)
                {
                    int old = curAttackAnim;
                    curAttackAnim = 3;
                    if (old != curAttackAnim)
                    {
                        hurtWithCurrentAnim = false;
                    }
                    owner.SetAnimation(attackAnims[curAttackAnim]);
                    isAttacking = true;
                    lastFrame = 0;

                    // The alternate third press reuses the fourth combo animation with a dive jump
                    // and plays no sound.
                    coatOwner.SetDiveJump();
                    return;
                }
            }
            else if(attackState == 4 && owner.Controls["block", true])
            {
                if(ObjectLayer.comboUnlocked < 8)
                {
                    return;
                }
                // The final combo needs comboUnlocked of at least 8, block held at step 4, and all
                // three earlier presses normal.
                bool valid = true;
                for (int i = 0; i < 3; i++ )
                {
                    if(alternateList[i] != ButtonPress.None)
                    {
                        valid = false;
                        break;
                    }
                }
                if(!valid)
                {
                    return;
                }
                // Freezes enemies and loops the animation; Update stops the loop after
                // finalComboCounter passes 100 and deals damage once the animation finishes.
                SetAttack(Ninja.anim_FinalCombo);
                owner.ObjectLayer.FreezeEnemy = true;
                owner.Tile.CurrentAnimation.Loop = true;
                finalComboCounter = 0;
                PlaySound();
                return;
            }

            PlaySound();
            base.StartAttack(press);
        }

        /// <summary>
        /// Ends the combo: resets attackState to 0, clears isAttacking and stops rumble, without
        /// calling the base Finish.
        /// </summary>
        public override void Finish()
        {
            attackState = 0;
            isAttacking = false;
            owner.SetRumble(0);
        }

        /// <summary>
        /// Decides whether a press may start or continue an attack. Each combo state adds its own
        /// refusals before the shared timing check and the base rules.
        /// </summary>
        public override bool CanAttack(ButtonPress press)
        {
            if (attackState == 0)
            {
                // Opening a combo is refused during an attack, or with an alternate press unless
                // the owner is running or blocking.
                if (IsAttacking || (press == ButtonPress.Alternate && !owner.IsAnim(Ninja.anim_Run) && !owner.IsAnim(Ninja.anim_Block)))
                {
                    return false;
                }
            }

            if(owner.IsAnim(Ninja.anim_ShoulderBarge) || owner.IsAnim(Ninja.anim_FinalCombo))
            {
                return false;
            }

            if(attackState == 2)
            {
                // In state 2, a normal press needs curAttackAnim 1, and any press must wait for
                // the last two frames; with 6 frames, only frames 4 and 5 qualify.
                if((curAttackAnim != 1 && press == ButtonPress.None) ||
                    tile.CurrentAnimation.CurFrame < tile.CurrentAnimation.NumFrames - 2)
                {
                    return false;
                }
            }

            if(attackState == 3)
            {
                // In state 3, the next step is refused while jumping or during a shoryuken, and a
                // normal press is also refused while airborne.
                if ((owner.isAirborne && press == ButtonPress.None) ||
                    owner.States.Contains(State.Jump) || owner.IsAnim(Ninja.anim_Shoryuken))
                {
                    return false;
                }
            }

            // This is true on every frame except the last, and on the last frame until 20 units
            // remain. With AnimLength 100, a running attack refuses new presses once AnimCounter
            // reaches 80 on the last frame.
            bool  almostFinished = (tile.CurrentAnimation.CurFrame < tile.CurrentAnimation.NumFrames-1);
            if(!almostFinished)
                almostFinished = tile.CurrentAnimation.AnimCounter < (tile.CurrentFrame.AnimLength - 20);
            if (IsAttacking && !almostFinished)
            {
                return false;
            }
            return base.CanAttack(press);
        }

        public void EnableFlipAttacking()
        {
            if (owner.IsAnim(Ninja.anim_Flip))
            {
                isAttacking = true;
            }
        }

        /// <summary>
        /// Restores the 4x4 hit size used while the projectile flies.
        /// </summary>
        protected void SetDefaultProjRect()
        {
            projRect.Width = 4;
            projRect.Height = 4;
        }

        /// <summary>
        /// Runs once per Update. It moves the projectile, drops it when it leaves the screen, and
        /// on a hit switches to an explosion that damages every enemy in a 160x160 area and emits
        /// particles for a short time.
        /// </summary>
        protected void CheckProjectile()
        {
            if (!activeProj) return;
            if(projExploded)
            {
                explosionCounter += timeDelta;
                if (explosionCounter < 50)
                {
                    Vector3 v;
                    int bursts = 6;
                    for(int i = 0; i < bursts; i++)
                    {
                        // Six bursts spaced 360 / 6 = 60 degrees apart, each with velocity (48, 0)
                        // rotated and scaled by 4, giving speed 192.
                        v = new Vector3(MathFunctions.RotateFromOrigin(new Vector2(48, 0), Vector2.Zero, (360 / bursts) * i), 0);
                        v *= 4;
                        // The blast rectangle starts 80 left of and 80 above the projectile
                        // position, so adding 80 puts the burst back at that position.
                        explosionProj.AddParticle(new Vector3(projRect.X + 80, projRect.Y + 80, 0), v);
                    }
                    return;
                }
                projExploded = false;
                activeProj = false;
                return;
            }
            // Horizontal motion is gravity.X * 0.05 per unit of timeDelta; its sign was set by
            // ShootProjectile.
            fireChargeThreeProj.PosX += timeDelta * fireChargeThreeProj.Settings.Gravity.X * 0.05f;
            

            // For the on-screen test the rectangle becomes 128 wide starting at PosX - 64, so the
            // projectile lasts until it is 64 pixels past the camera edge.
            projRect.X = fireChargeThreeProj.PosX - 2;
            projRect.Y = fireChargeThreeProj.PosY - 2;
            projRect.Width = 128;
            projRect.X -= 62;
            bool onScreen = RectangleF.IsCollision(projRect, Camera.Rect);
            // The hit test then uses the 4x4 rectangle again, placed back at PosX - 2.
            SetDefaultProjRect();
            projRect.X += 62;
            if (!onScreen)
            {
                activeProj = false;
                fireChargeThreeProj.AutoAdding = false;
                return;
            }
            // Any solid terrain or enemy touching the 4x4 rectangle sets off the explosion.
            bool isCollision = Terrain.IsCollidingWithRest(projRect) != null;
            if (!isCollision)
            {
                isCollision = Terrain.IsCollidingWithEnemies(projRect).Count > 0;
            }
            if (isCollision)
            {
                projExploded = true;
                SoundEngine.PlaySound("GrenadeLauncherExplosion");
                // Grows to 160x160 starting at PosX - 80, a square centred on the projectile, and
                // every enemy inside takes damage once.
                projRect.Width = 160;
                projRect.Height = 160;
                projRect.X -= 78;
                projRect.Y -= 78;
                List<TerrainObject> enemies = Terrain.IsCollidingWithEnemies(projRect);
                foreach(TerrainObject ter in enemies)
                {
                    SetDamage(ter.OwnerCharacter, fireChargeThreeProj.Pos, false);
                }

                explosionCounter = 0;
                fireChargeThreeProj.AutoAdding = false;
            }
        }

        /// <summary>
        /// The per-frame driver. Its order matters: effects and special animations are handled
        /// before the early return that skips the normal hit checks and finishing.
        /// </summary>
        public override void Update()
        {
            
            
                UpdateTile();
                shell.Update(ObjectLayer.TimeDelta);
                base.Update();
            
                // At charge 3, the state-3 attack fires the projectile on its third-from-last
                // frame.
                if (attackState == 3 && owner.ChargeLevel == 3 && IsAttacking && tile.CurrentAnimation.CurFrame == tile.CurrentAnimation.NumFrames - 3)
                {
                    ShootProjectile();
                }

                if (owner.IsAnim(Ninja.anim_FinalCombo))
                {
                    // A grunt plays whenever the truncated counter is a multiple of 10, so the
                    // number of grunts depends on frame timing.
                    finalComboCounter += timeDelta;
                    int counter = (int)finalComboCounter;
                    if (counter % 10 == 0)
                    {
                        SoundEngine.PlaySound("herogrunt" + Gus.NextInt(1, 4));
                    }
                    if (finalComboCounter > 100)
                    {
                        owner.Tile.CurrentAnimation.Loop = false;
                    }
                    // When the final combo ends, it unfreezes enemies and damages each living
                    // non-hero character touching the mask, then finishes the combo.
                    if (owner.Tile.CurrentAnimation.Finished)
                    {
                        owner.ObjectLayer.FreezeEnemy = false;
                        foreach (TerrainObject ter in Terrain.CollisionObjects)
                        {
                            if (ter.AttachedToCharacter && ter.OwnerCharacter != null)
                            {
                                if (!ter.OwnerCharacter.IsHero)
                                {
                                    BipedalCharacter enemy = ter.OwnerCharacter;
                                    if (!enemy.IsDead && enemy != null)
                                    {
                                        if (enemy.IsColliding(mask.MainRect))
                                        {
                                            enemy.ForceTakeDamage(owner, FindFinalStrength(), true);
                                            hurtWithCurrentAnim = true;
                                        }
                                    }
                                }
                            }
                        }
                        Finish();
                        return;
                    }
                }

                if (owner.IsAnim(Ninja.anim_GrenadeLauncher))
                {
                    if (owner.Tile.CurrentAnimation.Finished)
                    {
                        // The end of the reverse pass starts the forward pass, pushes the owner
                        // back by 3 and launches the shell 8 pixels above the owner's centre in
                        // the facing direction.
                        if (owner.Tile.CurrentAnimation.Reverse)
                        {
                            owner.Tile.CurrentAnimation.Reverse = false;
                            owner.Tile.CurrentAnimation.Reset();

                            owner.Blocking.PushBack(3);

                            Vector3 shellPos = new Vector3(owner.CentrePos, 0);
                            shellPos.Y -= 8;
                            shell.Launch(shellPos, owner.FaceRight);
                        }
                    }
                }

                // The slam's particles and area are updated only after frame 3 of the fourth combo
                // animation in state 2.
                if (attackState == 2 && curAttackAnim == 3 && tile.CurrentAnimation.CurFrame > 3)
                {
                    CheckSlam();
                }

                CheckProjectile();

                // A horizontal offset equal to the owner's width when facing right, and zero
                // otherwise; UpdateMask adds it.
                dev = new Vector2(owner.FaceRight ? owner.Rect.Dimensions.X : 0, 0);

                bool flip = owner.IsAnim(Ninja.anim_Flip);

                // Sword particles show while attacking, blocking or flipping, even when no attack
                // is active.
                if (isAttacking || owner.IsBlocking || flip)
                {
                    AddParticlesToSword();
                }

                if (flip)
                {
                    CheckFlip();
                }

                // Without an active attack there is nothing more to check; the final combo deals
                // its damage in its own branch above.
                if (!IsAttacking || owner.IsAnim(Ninja.anim_FinalCombo))
                {
                    return;
                }

                if (!owner.IsAnim(Ninja.anim_GrenadeLauncher) && !owner.IsAnim(Ninja.anim_ShoulderBarge))
                {
                    // Hit checks run on the owner's last frame or when the frame index changes, so
                    // each frame is checked once rather than on every update.
                    if (owner.Tile.CurrentFrame == owner.Tile.LastFrame || owner.Tile.CurrentAnimation.CurFrame != lastFrame)
                    {
                        lastFrame = owner.Tile.CurrentAnimation.CurFrame;
                        CheckCollision();
                    }
                }

                if (CanFinishAttack)
                {
                    Finish();
                }
            
        }

        /// <summary>
        /// During a flip, damages living non-hero characters touching a 64x64 square centred on the
        /// owner.
        /// </summary>
        protected void CheckFlip()
        {
            flipRect.X = owner.CentrePos.X - flipRect.Width / 2;
            flipRect.Y = owner.CentrePos.Y - flipRect.Height / 2;
            TerrainObject ter;
            for (int i = Terrain.CollisionObjects.Count - 1; i > -1; i--)
            {
                ter = Terrain.CollisionObjects[i];
                if (ter.AttachedToCharacter && ter.OwnerCharacter != null)
                {
                    if (!ter.OwnerCharacter.IsHero)
                    {
                        BipedalCharacter enemy = ter.OwnerCharacter;
                        // An invulnerable enemy can still be hit while the current animation has
                        // not yet hit anything.
                        if (!enemy.IsDead && (!enemy.Invulnerable || hurtWithCurrentAnim == false))
                        {
                            if (enemy != null)
                            {
                                if (enemy.IsColliding(flipRect))
                                {
                                    SetDamage(enemy, new Vector2());
                                    hurtWithCurrentAnim = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits two upward fire particles in front of the owner's feet for the slam, places the
        /// slam rectangle and, at charge 3, may fire the projectile.
        /// </summary>
        protected void CheckSlam()
        {
            for (int i = 0; i < 2; i++)
            {
                int tilt = Gus.NextInt(-3, 4);
                // Aims straight up at -90 degrees, tilted 5 degrees per random step, with speed 48
                // * 8 = 384.
                Vector3 vel = new Vector3(MathFunctions.RotateFromOrigin(new Vector2(48, 0), Vector2.Zero, -90 + 5*tilt), 0);
                vel *= 8;
                Vector2 offset = owner.CentrePos;
                offset.Y += 22;
                offset.X += owner.FaceRight ? 28 : -28;
                offset.X += Gus.NextInt(-2, 3) * 4;
                explosionProj.AddParticle(new Vector3(offset, 0), vel);
            }
            // The 32x80 slam area sits just past the owner's front edge, and its bottom lines up
            // with the bottom of the owner's body.
            slamRect.X = owner.FaceRight ? owner.Rect.MainRect.X2 : owner.PosX - slamRect.Width;
            slamRect.Y = owner.Rect.MainRect.Y2 - slamRect.Height;
            if (owner.ChargeLevel == 3 && IsAttacking && tile.CurrentAnimation.CurFrame == tile.CurrentAnimation.NumFrames - 3)
            {
                ShootProjectile();
            }
        }

        /// <summary>
        /// Places the mask just in front of the owner. With the owner at X = 100 and 24 wide,
        /// facing right covers 124 to 156 and facing left covers 68 to 100.
        /// </summary>
        protected override void UpdateMask()
        {
            mask.Pos = owner.Pos;
            if (!owner.FaceRight)
            {
                mask.PosX -= mask.Dimensions.X;
            }
            mask.Pos += dev;
            mask.Update();
        }

        /// <summary>
        /// Slides damage every enemy in a 48x24 box around the owner and skip the base check. Other
        /// attacks ignore their first frames, and state 4 skips hits while MaskIgnoreGravity is
        /// set.
        /// </summary>
        protected override void CheckCollision()
        {
            if(owner.States.Contains(State.Slide))
            {
                List<TerrainObject> enemies;
                slideRect.X = owner.CentrePos.X - slideRect.Width / 2;
                slideRect.Y = owner.CentrePos.Y - slideRect.Height / 2;
                enemies = Terrain.IsCollidingWithEnemies(slideRect);
                foreach(TerrainObject ter in enemies)
                {
                    SetDamage(ter.OwnerCharacter, Vector2.Zero);
                    hurtWithCurrentAnim = true;
                }
                return;
            }
            if (owner.IsAnim(Ninja.anim_Flip) == false)
            {
                // Skips frames 0 and 1, or frames 0 to 3 for AttackAnim 3, before the swing
                // reaches its hitting frames.
                if (tile.CurrentAnimation.CurFrame < 2 || (AttackAnim == 3 && tile.CurrentAnimation.CurFrame < 4))
                {
                    return;
                }
                else if (attackState == 4 && owner.MaskIgnoreGravity)
                {
                    return;
                }
            }
            base.CheckCollision();
        }
    }
}
