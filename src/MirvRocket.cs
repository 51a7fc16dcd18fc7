/*
 * A homing rocket that flies to a point fixed at launch and there splits into five bomblets, each
 * of which trails fire and bursts when it overlaps a terrain object. Launch sets mirvTarget,
 * TargetPosition supplies it as the homing target, and MissileUpdate calls Explode once within 2
 * units of it. Explode fans the bomblets out, and HandleExploded then updates them on each call,
 * keeping the rocket active until none of them is. Each Bomblet goes from Launch, to Deactivate on
 * a hit, to a widening ring of flame that ends its activity.
 */
using System;
using System.Collections.Generic;
using Wimbledon;
using Microsoft.Xna.Framework;

namespace Invasion
{
    public class MirvRocket : HomingRocket
    {
        protected Vector2 mirvTarget = Vector2.Zero;
        public Vector2 MirvTarget { get { return mirvTarget; } set { mirvTarget = value; } }

        /// <summary>
        /// Built once in the constructor and reused; Bomblet.Launch returns early on a bomblet
        /// still active, so one left over from an earlier burst is not relaunched.
        /// </summary>
        List<Bomblet> bombs;
        const float turningSpeed = 1.75f;
        const float missileSpeed = 1.55f;

        int numBomblets = 5;

        public MirvRocket(ref FireballParticleSystem fireSystem, ref ProjectileTrailParticleSystem smokeSystem, ref FireTrailParticleSystem rocketSystem, BipedalCharacter c)
            : base(ref fireSystem, ref smokeSystem, ref rocketSystem, c)
        {
            bombs = new List<Bomblet>();
            for (int i = 0; i < numBomblets; i++)
            {
                bombs.Add(new Bomblet(fire, character));
            }
        }

        public override void Launch(Vector3 startPos, Vector3 startDir, BipedalCharacter hero, float speed)
        {
            base.Launch(startPos, startDir, hero, speed);
            // The animation follows the firing character's facing, not the hero's: 5 when facing
            // right, 4 otherwise.
            if (character.FaceRight)
                tile.CurAnim = 5;
            else
                tile.CurAnim = 4;

            // The aim point is the hero's centre at launch moved by -40 on Y; it does not follow
            // the hero afterwards.
            mirvTarget = hero.CentrePos + new Vector2(0.0f,-40.0f);
        }

        public override Vector2 TargetPosition()
        {
            return mirvTarget;
        }

        public override void MissileUpdate()
        {
            base.MissileUpdate();
            //See if I've arrived at my target.
            Vector2 tempPos = Vector2.Zero;
            tempPos.X = pos.X;
            tempPos.Y = pos.Y;
            if (Math.Abs((MirvTarget - tempPos).Length()) < 2.0f)
            {
                Explode();
            }
        }

        public override void Explode()
        {
            base.Explode();
            // With five bomblets halfWay is 2, so idx runs from -2 to 2 and the directions are
            // (-2,10,0) through (2,10,0): a symmetric fan with one running straight along Y.
            int halfWay = numBomblets / 2;
            int idx = -halfWay;
            for (int b = 0; b < numBomblets; b++)
            {
                bombs[b].Launch(pos, new Vector3(idx, 10, 0));
                idx++;
            }
        }

        /// <summary>
        /// Runs only after Explode; isActive is cleared on the first call that finds every bomblet
        /// inactive, so the rocket outlives its own blast while any bomblet flies or burns.
        /// </summary>
        public override void HandleExploded()
        {
            if (!hasExploded)
                return;
            int cnt = 0;
            for (int b = 0; b < numBomblets; b++)
            {
                bombs[b].Update();
                if (bombs[b].IsActive)
                {
                    cnt++;
                }
            }

            if (cnt == 0)
            {
                isActive = false;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            for (int b = 0; b < numBomblets; b++)
            {
                bombs[b].Dispose();
                bombs[b] = null;
            }
        }

        public class Bomblet
        {
            protected Vector3 pos;
            protected Vector3 dir;
            protected FireballParticleSystem fire;
            protected bool isActive;
            protected bool hasExploded;
            protected const int flameLife = 50;
            protected int launchCounter;
            protected BipedalCharacter character;
            protected SceneManager sceneManager { get { return character.SceneManager; } }
            protected Camera camera { get { return character.ObjectLayer.LayerCamera; } }
            protected Quad quad;
            public Vector3 Pos { get { return pos; } }
            public Vector2 Dir { get { return new Vector2(dir.X, dir.Y); } }
            public bool IsActive { get { return isActive; } }
            public bool HasExploded { get { return hasExploded; } }

            public Bomblet(FireballParticleSystem fireSystem, BipedalCharacter c)
            {
                this.isActive = false;
                fire = fireSystem;
                character = c;

                quad = new Quad(sceneManager, camera, Vector3.Zero, 10, 10, new Color(0, 100, 0, 100));
            }

            public void Launch(Vector3 startPos, Vector3 direction)
            {
                if (isActive)
                {
                    return;
                }
                hasExploded = false;
                isActive = true;
                pos = startPos;
                dir = direction;
                launchCounter = 0;
                int num = 4;
                for (int i = 0; i < num; i++)
                {
                    fire.AddParticle(pos, Vector3.Zero);
                }
            }

            public void Update()
            {
                if (!isActive)
                {
                    return;
                }
                // The blast is drawn before the counter moves, so the first ring after Deactivate
                // sits at radius 0.
                HandleExploded();

                launchCounter++;
                if (hasExploded)
                {
                    return;
                }
                // The X speed grows away from zero by 0.25 each update while Y stays the same: a
                // bomblet launched at (-2,10) moves by (-0.9,4) on its next update, then by
                // (-1,4); the centre one keeps X at 0.
                dir.X += (dir.X < 0.0f) ? -0.25f : ((dir.X > 0.0f) ? 0.25f : 0.0f);
                pos += dir * 0.4f;
                int num = 4;
                for (int i = 0; i < num; i++)
                {
                    fire.AddParticle(pos, Vector3.Zero);
                }

                // In flight the hit box is 10 by 10; the first overlap calls Deactivate, which
                // checks again with a 100 by 100 box.
                CheckBombletCollision(new Vector2(10, 10), 10);
            }

            public void HandleExploded()
            {
                if (!hasExploded)
                    return;

                Vector3 offset = new Vector3();
                // UnitY is rotated by 0, 45 and so on up to 315, with two particles each, placed
                // launchCounter units out, so the ring widens by one unit per update; it ends on
                // the first call that finds launchCounter above flameLife, 50.
                for (int i = 0; i < 360; i += 45)
                {
                    offset = new Vector3(MathFunctions.RotateFromOrigin(Vector2.UnitY, Vector2.Zero, i), 0.0f);
                    for (int j = 0; j < 2; j++)
                    {
                        fire.AddParticle(pos + (offset * launchCounter), offset);
                    }
                }
                if (launchCounter > flameLife)
                {
                    hasExploded = false;
                    isActive = false;
                }
            }

            public void Deactivate()
            {
                // The early return makes a second hit a no-op, so the sound and the blast damage
                // happen once per burst.
                if (hasExploded)
                    return;
                hasExploded = true;
                launchCounter = 0;
                SoundEngine.PlaySound("GrenadeLauncherExplosion");
                CheckBombletCollision(new Vector2(100, 100), 10);
            }

            public void Dispose()
            {
                isActive = false;
                hasExploded = false;
            }

            /// <summary>
            /// The in-flight check stops at the first overlapping object; the blast damages every
            /// character it overlaps.
            /// </summary>
            public void CheckBombletCollision(Vector2 explosionRadius, int damage)
            {
                // The box is set at the bomblet's position with explosionRadius as its width and
                // height, and the integer rectangle taken from the quad is what gets tested.
                quad.Pos = Pos;
                quad.Dimensions = explosionRadius;
                quad.MapVerts();
                Rectangle explosionRect = new Rectangle((int)quad.Pos.X, (int)quad.Pos.Y, (int)quad.Dimensions.X, (int)quad.Dimensions.Y);
                List<Vector2> verts = MathFunctions.VertsFromRect(explosionRect);
                // A copy, as a character killed by the blast leaves the terrain's list.
                foreach (TerrainObject obj in this.character.ObjectLayer.Terrain.CollisionObjects.ToArray())
                {
                    if (MathFunctions.IsColliding(verts, obj.Vertices))
                    {
                        if (obj.AttachedToCharacter)
                        {
                            obj.OwnerCharacter.TakeDamage(null, damage, false);
                        }

                        // When called from Deactivate, hasExploded is already true, so this does
                        // not recurse, and the blast goes on to every other object it overlaps.
                        if (!hasExploded)
                        {
                            Deactivate();
                            return;
                        }
                    }
                }
            }
        }
    }
}
