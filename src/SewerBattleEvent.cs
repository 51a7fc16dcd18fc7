/*
 * Runs the sewer boss fight under a single-light shader that follows the hero. Crossing X 1404
 * darkens the light, locks the hero, closes the barriers and starts a 20 second countdown.
 * Conversation 22 follows the countdown. Frank appears once the conversation closes. Frank's death
 * sinks the barriers, restores the camera and music, and removes the barrier collision. Walking
 * past X 1824 moves on to "CityEscape".
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    public class SewerBattleEvent : Event
    {
        protected EffectParameter lightPos;
        protected EffectParameter lightSize;
        protected Vector2 workPos;

        protected Tile barrier1;
        protected Tile barrier2;
        protected Frank frank;
        protected float counter;
        protected bool startedConvo;
        protected bool lockedToFight;
        /// <summary>
        /// Set at Frank's death so the music, camera and collision changes run once while the
        /// barriers keep sinking.
        /// </summary>
        protected bool hasDisabledBarriers;

        public SewerBattleEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            Shader pass = sceneManager.AddPass("onelight", "");

            lightPos = pass.Parameters["lightPos"];
            lightSize = pass.Parameters["lightSize"];
            lightSize.SetValue(0.6f);

            TileLayer barriers = (TileLayer)sceneManager.FindLayer("Barriers", true);
            barrier1 = barriers.Tiles[0];
            barrier2 = barriers.Tiles[1];

            // Barriers start without collision until the fight begins.
            ToggleBarrierActive(false);
        }

        protected void ToggleBarrierActive(bool active)
        {
            for (int i = 0; i < owner.Terrain.CollisionObjects.Count; i++)
            {
                // Switches every collision object whose name begins with "Barrier", not only the
                // two tiles.
                if (owner.Terrain.CollisionObjects[i].Name.StartsWith("Barrier"))
                {
                    owner.Terrain.CollisionObjects[i].IsActive = active;
                }
            }
        }

        public override void Update()
        {
            // Gives the hero's position as a fraction of the view. With camera X 1000 and width
            // 800, a hero at X 1200 gives (1200 - 600) / 800 = 0.75.
            workPos.X = (owner.Heroes[0].Character.PosX - (camera.PosX - camera.PersWidth / 2)) / camera.PersWidth;
            workPos.Y = (owner.Heroes[0].Character.PosY - (camera.PosY - camera.PersHeight / 2)) / camera.PersHeight;

            lightPos.SetValue(workPos);

            // 468 * 3 is 1404. A light size of 0 leaves the scene dark during the countdown.
            if (!lockedToFight && owner.Heroes[0].Character.PosX > 468 * 3)
            {
                lockedToFight = true;
                camera.LockedControls = false;
                owner.LockHeroControls();
                lightSize.SetValue(0);
                SoundEngine.PauseBGM();

                // Lowers both barrier tiles to Y 424 and turns on their collision, which closes
                // the arena.
                barrier1.PosY = barrier2.PosY = 424f;
                ToggleBarrierActive(true);
            }

            if (lockedToFight)
            {
                counter += timeDelta;
            }

            if (counter > 20 && !startedConvo)
            {
                startedConvo = true;
                Conversation.StartConversation(22, true);
            }

            // The null check means Frank is created only once. He is placed 64 units right of and
            // 64 units below the camera centre.
            if (lockedToFight && Conversation.Expired && startedConvo && frank == null)
            {
                lightSize.SetValue(0.6f);
                frank = new Frank(owner, 1, 1, true);
                owner.AddCharacter(frank);
                owner.UnlockHeroControls();

                SoundEngine.SetBGM("inva_boss");
                SoundEngine.PlayBGM();

                frank.PosX = camera.PosX + 64;
                frank.PosY = camera.PosY + 64;
            }

            float barrierSpeed;
            if (frank != null && frank.IsDead)
            {
                // Keeps moving the barriers toward higher Y by 2.5 times timeDelta every frame
                // after the death, with no stopping point in this code.
                barrierSpeed = timeDelta * 2.5f;
                barrier1.PosY += barrierSpeed;
                barrier2.PosY += barrierSpeed;

                if (!hasDisabledBarriers)
                {
                    hasDisabledBarriers = true;
                    camera.LockedControls = true;
                    SoundEngine.SetBGM("inva_sewers");
                    SoundEngine.PlayBGM();
                    ToggleBarrierActive(false);
                }
            }

            // 608 * 3 is 1824, the exit point to the next stage.
            if (owner.Heroes[0].Character.PosX > 608 * 3)
            {
                GameScreen.ChangeStage("CityEscape", false);
                isActive = false;
            }
        }
    }
}
