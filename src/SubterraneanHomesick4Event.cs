/*
 * Scripts the hero mounting a bike and leaving for the "BikeEscape1" map. Waiting ends once the
 * camera passes x 420; the hero is then walked right until past x 464, where the parked
 * "CycleHero" tile is hidden and the hero's own bike activated. Conversation 2 plays, then counter
 * times a scroll start at 30, full scroll speed at 50 and the map change at 70. Tiles whose names
 * start with "Cycle" bob on every frame in every state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

using Wimbledon;
using Invasion;

public class SubterraneanHomesick4Event : Event
{
    private enum Homesick4State
    {
        Waiting,
        CharacterToBike,
        CharacterEscape,
        EnemiesToBike
    }

    private Homesick4State state;

    private List<Tile> cycles;
    private Tile heroCycle;
    private float[] rDev;
    private Map map;
    private float counter;
    
    public SubterraneanHomesick4Event(Map sourceMap, ObjectLayer objectLayer, string eventName)
        : base(objectLayer, eventName)
    {
        this.map = sourceMap;
        cycles = new List<Tile>();
        TileLayer tiles = map.FindLayer("Ground") as TileLayer;
        for (int q = 0; q < tiles.Tiles.Count; q++)
        {
            if (tiles.Tiles[q].Name.StartsWith("Cycle"))
            {
                cycles.Add(tiles.Tiles[q]);
            }
            // The hero's bike tile is found by a case-insensitive match on "CycleHero".
            if (tiles.Tiles[q].Name.Equals("CycleHero", StringComparison.CurrentCultureIgnoreCase))
            {
                heroCycle = tiles.Tiles[q];
            }
        }

        rDev = new float[cycles.Count];
        for (int q = 0; q < rDev.Length; q++)
        {
            // Same phase spacing as the other cycle scenes: q = 1 gives about 224.4, about 0.22
            // radians after the 0.001 factor below.
            rDev[q] = q * (float)Math.PI / 2 * 142.85713f;
        }

        state = Homesick4State.Waiting;
    }

    public override void Update()
    {
        if (state == Homesick4State.Waiting)
        {
            if (camera.PosX > 420)
            {
                owner.LockHeroControls();
                camera.LockedControls = false;
                owner.Heroes[0].Controls.Keys("Right").FeedInput();
                state = Homesick4State.CharacterToBike;
            }
        }

        if (state == Homesick4State.CharacterToBike)
        {
            BipedalCharacter bip = owner.Heroes[0].Character;
            // Nothing happens until the hero walks past x 464 (58 * 8).
            if (bip.PosX > (58 * 8) )
            {
                // The first frame past that point takes the else branch, swapping the parked bike
                // for the hero's; later frames run this timed part.
                if (!heroCycle.Visible)
                {
                    // Starting the conversation also moves counter off 0, so it starts only once.
                    if (counter == 0)
                    {
                        Conversation.StartConversation(2, true);
                        counter += timeDelta;
                        return;
                    }

                    if (Conversation.MessageShown)
                    {
                        return;
                    }
                    else
                    {
                        counter += timeDelta;
                        // Past 50 both blocks run each frame, and the later call wins, so the
                        // scroll speed ends at 6.
                        if (counter > 30)
                        {
                            (bip as InvasionTrooper).ScrollBike();
                            (bip as InvasionTrooper).SetScrollSpeed(0);
                        }

                        if (counter > 50)
                        {
                            (bip as InvasionTrooper).SetScrollSpeed(6);                                
                        }
                        
                        if (counter > 70)
                        {
                            state = Homesick4State.EnemiesToBike;
                            
                            owner.Heroes[0].Controls.Keys("Right").UnfeedInput();
                            owner.UnlockHeroControls();

                            // After 70 the hero is put on "BikeEscape1" at (-500, 256); no branch
                            // in Update handles the new state, so only the bobbing continues.
                            owner.SetCurrentMap(new Vector2(-500, 32 * 8), "BikeEscape1", false);
                        }
                    }
                }
                else
                {
                    heroCycle.Visible = false;
                    (bip as InvasionTrooper).ActivateBike(true);
                    owner.Heroes[0].Controls.Keys("Right").UnfeedInput();
                }
            }

            
        }


        for (int q = 0; q < rDev.Length; q++)
        {
            cycles[q].PosY += (float)Math.Sin((TimeHelper.GetRandTicks + rDev[q]) * 0.001f) * timeDelta * 1.2f;
        }
    }
    
}
