/*
 * Tests the terrain collision engine on hand-built rectangles, and Map and ObjectLayer on a small
 * test level and a temporary file. The terrain tests add static walls and a 12x38 moving body to a
 * fresh Terrain and step it with Update(1). The layer tests build an ObjectLayer on the test's own
 * SceneManager, with a PropRecorder as its event interpreter and this assembly as its event
 * assembly, so event classes such as CountingEvent are found by name. Walker and TestHero are
 * minimal characters with a body mask; TestHero implements Hero with fixed answers. NewLayer sets
 * the layer field that UpdateLayer uses, so it must be called first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// The terrain (gravity, pushing out of walls, what a body touched, hit tests), level files
    /// read by Map and the object layer that runs them.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// Every terrain update advances one unit of time, so the speeds in these tests are per
        /// update.
        /// </summary>
        const float Step = 1;

        #region Terrain

        static RectangleTerrain Wall(Terrain terrain, float x, float y, float w, float h)
        {
            RectangleTerrain wall = new RectangleTerrain(0, new Vector2(w, h));
            wall.Pos = new Vector2(x, y);
            terrain.AddCollisionObject(wall);
            return wall;
        }

        static RectangleTerrain Body(Terrain terrain, float x, float y)
        {
            // The body is 12 wide and 38 tall, so standing on a floor at Y 200 puts its Pos.Y at
            // 162.
            RectangleTerrain body = new RectangleTerrain(1, new Vector2(12, 38));
            // The body is made moving so that gravity and pushing out of walls apply to it.
            body.IsStatic = false;
            body.Pos = new Vector2(x, y);
            terrain.AddCollisionObject(body);
            return body;
        }

        static void Run(Terrain terrain, int updates)
        {
            for (int i = 0; i < updates; i++)
                terrain.Update(Step);
        }

        [Fact]
        public void ABodyFallsOntoTheFloorAndStaysThere()
        {
            Terrain terrain = new Terrain();
            Wall(terrain, 0, 200, 960, 40);
            RectangleTerrain body = Body(terrain, 100, 0);

            terrain.Update(Step);
            Assert.True(body.Pos.Y > 0);
            Assert.False(body.Collisions.Bottom);

            Run(terrain, 120);
            // After 120 updates the body rests with its feet on the floor's top, 200 - 38 = 162,
            // and 30 more updates do not move it.
            Assert.True(body.Collisions.Bottom);
            Assert.Equal(162f, body.Pos.Y, 3);
            Run(terrain, 30);
            Assert.True(body.Collisions.Bottom);
            Assert.Equal(162f, body.Pos.Y, 3);
        }

        [Theory]
        [InlineData(8f, true, 588f)]
        [InlineData(-8f, false, 632f)]
        public void ABodyWalkingIntoAWallStopsBesideIt(float walk, bool right, float stopX)
        {
            Terrain terrain = new Terrain();
            Wall(terrain, 0, 200, 960, 40);
            RectangleTerrain wall = Wall(terrain, 600, 40, 32, 160);
            // Walking right from 560, the body's right edge stops at the wall's left side (600),
            // so X = 600 - 12 = 588; walking left from 640, it stops at the wall's right side, 600
            // + 32 = 632.
            RectangleTerrain body = Body(terrain, right ? 560 : 640, 162);
            // Two updates settle the body on the floor before it walks, so Collisions.Bottom holds
            // throughout.
            Run(terrain, 2);

            for (int i = 0; i < 10; i++)
            {
                body.Pos += new Vector2(walk, 0);
                terrain.Update(Step);
            }
            Assert.Equal(stopX, body.Pos.X, 3);
            Assert.Equal(right, body.Collisions.Right);
            Assert.Equal(!right, body.Collisions.Left);
            Assert.Same(wall, right ? body.Collisions.RightObject : body.Collisions.LeftObject);
            Assert.True(body.Collisions.Bottom);
        }

        [Theory]
        [InlineData(6f, true)]
        [InlineData(20f, false)]
        public void AWalkingBodyClimbsOnlyALowStep(float stepHeight, bool climbs)
        {
            Terrain terrain = new Terrain();
            Wall(terrain, 0, 200, 960, 40);
            // The step's top is at 200 - stepHeight; a 6-high step is climbed, leaving Pos.Y at
            // 162 - 6 = 156, while a 20-high step blocks the body as a wall.
            Wall(terrain, 300, 200 - stepHeight, 200, stepHeight);
            RectangleTerrain body = Body(terrain, 280, 162);
            Run(terrain, 2);

            // Moving from 280 to 290 puts the body's right edge at 302, inside the step, which
            // starts at 300.
            body.Pos += new Vector2(10, 0);
            terrain.Update(Step);
            Assert.Equal(climbs, body.Collisions.Hill);
            Assert.Equal(climbs, !body.Collisions.Right);
            Assert.Equal(climbs ? 162 - stepHeight : 162f, body.Pos.Y, 3);
        }

        [Fact]
        public void ABodyRisingIntoACeilingStopsUnderIt()
        {
            Terrain terrain = new Terrain();
            Wall(terrain, 0, 0, 960, 40);
            RectangleTerrain body = Body(terrain, 100, 50);
            body.IgnoreGravity = true;

            // With gravity off, the body moves only upward, from Y 50 to 30, and is pushed back
            // down to the ceiling's bottom at Y 40.
            body.Pos -= new Vector2(0, 20);
            terrain.Update(Step);
            Assert.True(body.Collisions.Top);
            Assert.Equal(40f, body.Pos.Y, 3);
        }

        [Fact]
        public void AnObjectsOwnGravityCapsItsFallSpeed()
        {
            Terrain terrain = new Terrain();
            RectangleTerrain body = Body(terrain, 0, 0);
            body.Gravity = terrain.MaxGravity * 0.25f;

            // After 200 updates the body falls at its capped speed, so one more update moves it by
            // exactly its own Gravity times Step.
            Run(terrain, 200);
            float before = body.Pos.Y;
            terrain.Update(Step);
            Assert.Equal(body.Gravity * Step, body.Pos.Y - before, 3);
        }

        [Fact]
        public void AMovingSurfaceCarriesWhatStandsOnIt()
        {
            Terrain terrain = new Terrain();
            RectangleTerrain belt = Wall(terrain, 0, 200, 960, 40);
            // With the surface moving one unit to the right per update, 10 updates carry the
            // standing body 10 units.
            belt.SurfaceDirection = new Vector2(1, 0);
            RectangleTerrain body = Body(terrain, 100, 162);
            Run(terrain, 2);

            float before = body.Pos.X;
            Run(terrain, 10);
            Assert.Equal(10f, body.Pos.X - before, 3);
        }

        [Theory]
        [InlineData(110, 210, true)]
        [InlineData(110, 150, false)]
        [InlineData(110, 190, false)]
        public void TheRestIsFoundInsideButNotOutsideOrAtItsEdge(float x, float y, bool found)
        {
            Terrain terrain = new Terrain();
            RectangleTerrain floor = Wall(terrain, 0, 200, 960, 40);
            // Each rectangle is 10x10: at Y 210 it lies inside the floor (200 to 240), at 150 it
            // is clear, and at 190 its bottom edge just touches the floor's top.
            RectangleF rect = new RectangleF(x, y, 10, 10);

            Assert.Equal(found ? floor : null, terrain.IsCollidingWithRest(rect));
            Assert.Equal(found ? floor : null, terrain.IsCollidingWithRestNoNotSolid(rect));
            // The vertex overload also reports a rectangle whose edge touches, so the Y 190 case
            // finds the floor here only.
            Assert.Equal(found || y + 10 == 200 ? floor : null,
                terrain.IsCollidingWithRest(null, MathFunctions.VertsFromRectF(rect)));
        }

        [Fact]
        public void DisabledTerrainNeitherBlocksNorIsFound()
        {
            Terrain terrain = new Terrain();
            RectangleTerrain floor = Wall(terrain, 0, 200, 960, 40);
            floor.IsActive = false;
            RectangleTerrain body = Body(terrain, 100, 150);

            Run(terrain, 30);
            // An inactive floor does not stop the body, which falls from 150 to past 200 in 30
            // updates.
            Assert.True(body.Pos.Y > 200);
            Assert.Null(terrain.IsCollidingWithRest(new RectangleF(10, 210, 10, 10)));
        }

        [Fact]
        public void AHitLikeEnemyRectangleIsHitButNotReturnedAsAnEnemy()
        {
            Terrain terrain = new Terrain();
            RectangleTerrain box = Wall(terrain, 100, 100, 32, 32);
            box.IsHitLikeEnemy = true;
            List<TerrainObject> hits = new List<TerrainObject>();
            // The handler records the box and takes it out of the terrain, so the second query
            // finds nothing and hits keeps a single entry.
            box.OnHitEvent = (source, result) =>
            {
                hits.Add(source);
                terrain.RemoveCollisionObject(source);
            };
            RectangleTerrain body = Body(terrain, 110, 0);
            body.IgnoreGravity = true;

            // Although the box is hit, IsCollidingWithEnemies does not return it.
            Assert.Empty(terrain.IsCollidingWithEnemies(new RectangleF(90, 90, 20, 20)));
            Assert.Equal(new TerrainObject[] { box }, hits);
            Assert.Empty(terrain.IsCollidingWithEnemies(new RectangleF(90, 90, 20, 20)));
            Assert.Single(hits);

            // A box that is hit like an enemy is no wall.
            box.IsActive = true;
            terrain.AddCollisionObject(box);
            // At Y 90 the body overlaps the re-added box, and it stays at 90 after an update, so
            // the box does not push it out.
            body.Pos = new Vector2(body.Pos.X, 90);
            terrain.Update(Step);
            Assert.Equal(90f, body.Pos.Y, 3);
        }

        #endregion

        #region Maps and the object layer

        class Walker : BipedalCharacter
        {
            public Walker(ObjectLayer layer, bool hero) : base(layer, 10)
            {
                isHero = hero;
                bodyMask = new RectangularMask(this, new Vector2(4, 8), new Vector2(12, 38), 100);
                // The collision category decides whether hit tests report the mask as a hero or as
                // an enemy.
                bodyMask.TerrainObject.CollisionCategory = hero ? CollisionCategory.Hero : CollisionCategory.Enemy;
                IsActive = true;
            }

            /// <summary>
            /// Exposes the protected rectMask so a test can give the body a new shape.
            /// </summary>
            public void Reshape(RectMaskInfo info, bool adjustPos) { rectMask.SetMaskInfo(info, adjustPos); }
        }

        class TestHero : Walker, Hero
        {
            public TestHero(ObjectLayer layer) : base(layer, true) { }
            public BipedalCharacter Character { get { return this; } }
            public GameControls Controls { get { return null; } }
            public int EnemiesKilled { get { return 0; } }
            public int FullCharges { get { return 0; } }
            public int Lives { get { return 1; } }
            public PlayerDevice PlayerDevice { get { return PlayerDevice.Keyboard; } }
        }

        /// <summary>
        /// Records each prop instead of making game objects, so the tests can check the names,
        /// types and parameters read from the file.
        /// </summary>
        class PropRecorder : EventPropInterpreter
        {
            public readonly List<EventProp> Props = new List<EventProp>();
            protected override void InterpretProp(ObjectLayer objectLayer, EventProp prop, Map sourceMap) { Props.Add(prop); }
        }

        public class CountingEvent : Event
        {
            /// <summary>
            /// Every instance adds itself here, including ones made by loading a map; tests clear
            /// the list before they load.
            /// </summary>
            public static List<CountingEvent> Made = new List<CountingEvent>();
            public readonly Map SourceMap;
            public readonly string EventName;
            public float Ran;
            public bool Undone;

            public CountingEvent(Map sourceMap, ObjectLayer objectLayer, string eventName) : base(objectLayer, eventName)
            {
                SourceMap = sourceMap;
                EventName = eventName;
                Made.Add(this);
            }

            public override void Update()
            {
                // Ran adds the layer's time step; once it reaches 3 the event deactivates, and
                // with TimeDelta 1 that happens after three updates.
                Ran += timeDelta;
                isActive = Ran < 3;
            }

            public override void Undo() { Undone = true; base.Undo(); }
        }

        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets an empty scene of
        /// its own.
        /// </summary>
        readonly SceneManager scene = new SceneManager(TestDevice.Graphics);
        readonly PropRecorder interpreter = new PropRecorder();
        ObjectLayer layer;

        ObjectLayer NewLayer()
        {
            // The camera is centred at (400, 240) with an 800x480 view.
            Camera camera = new Camera(new Vector3(400, 240, 0), new Vector3(400, 240, 0), 800, 480);
            layer = new ObjectLayer(scene, Vector3.Zero, camera, 10, "Objects");
            layer.EventInterpreter = interpreter;
            // Event classes named by a map's Class attribute are looked up in this assembly, so
            // Class='CountingEvent' resolves.
            layer.EventAssembly = typeof(MapTests).Assembly;
            scene.AddLayer(layer);
            return layer;
        }

        void UpdateLayer(int updates)
        {
            for (int i = 0; i < updates; i++)
            {
                // The time step is set to 1 before every update.
                layer.TimeDelta = 1;
                layer.Update();
            }
        }

        [Fact]
        public void TheTestLevelLoadsItsLayersTerrainObjectsAndProps()
        {
            // Passing true loads the map at once, so CurrentMap can be read straight away.
            NewLayer().SetCurrentMap(new Vector2(64, 200), @"Test\Test", true);
            Map map = layer.CurrentMap;

            Assert.Equal("Test", map.Name);
            Assert.Equal(new Vector2(320, 120), map.MinPoint);
            Assert.Equal(new Vector2(640, 120), map.MaxPoint);
            Assert.Equal(0.3f, layer.Terrain.Gravity);
            Assert.Equal(new[] { "Ground", "Remnant" }, map.LayerList.Select(l => l.Name));
            Assert.False(map.FindLayer("Remnant").Visible);
            Assert.Equal(9, map.FindLayer("Ground").Depth);
            Assert.Same(map.FindLayer("Ground"), scene.FindLayer("Ground", true));
            Assert.Equal(2, ((TileLayer)map.FindLayer("Ground")).Tiles.Count);
            Assert.Equal(new Vector2(600, 120), ((Tile)map.FindObject("WallTile")).Pos);
            Assert.True(((TerrainObject)map.FindObject("Wall")).CanClimb);
            Assert.Null(map.FindObject("Nothing"));

            // The ledge holds from above only.
            RectangleTerrain body = Body(layer.Terrain, 220, 90);
            // The ledge lets a falling body land on it at 102 (102 + 38 = 140); a body rising from
            // 160 to 140 underneath passes through it.
            Run(layer.Terrain, 30);
            Assert.Equal(102f, body.Pos.Y, 3);
            body.Pos = new Vector2(220, 160);
            body.IgnoreGravity = true;
            layer.Terrain.Update(Step);
            body.Pos -= new Vector2(0, 20);
            layer.Terrain.Update(Step);
            Assert.Equal(140f, body.Pos.Y, 3);

            // Only Prop elements reach the interpreter, in file order.
            Assert.Equal(new[] { "FirstZombie", "Turbo" }, interpreter.Props.Select(p => p.Name));
            Assert.Equal(EventType.AddEnemy, interpreter.Props[0].EventInfo.EventType);
            // Every parameter is kept as text, including the trailing empty one.
            Assert.Equal(new[] { "Zombie", "1", "2", "false", "" }, interpreter.Props[0].EventInfo.Parameters.Select(p => p.Value));
            Assert.Equal(new Vector2(400, 180), interpreter.Props[1].Pos);
        }

        [Fact]
        public void ScriptedEventsAreMadeByNameAndRunUntilTheyFinish()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // A minimal map with a single Event element; the map takes its name from the file
            // name.
            File.WriteAllText(file, "<Map MinPoint='0,0' MaxPoint='0,0'><Event Class='CountingEvent' Name='Count'/></Map>");
            CountingEvent.Made.Clear();
            NewLayer().SetCurrentMap(Vector2.Zero, file, true);

            CountingEvent scripted = CountingEvent.Made.Single();
            Assert.Same(layer.CurrentMap, scripted.SourceMap);
            Assert.Equal("Count", scripted.EventName);
            Assert.Equal(Path.GetFileNameWithoutExtension(file), layer.CurrentMap.Name);

            UpdateLayer(1);
            CountingEvent added = new CountingEvent(layer.CurrentMap, layer, "Added");
            layer.CurrentMap.AddEvent(added);
            UpdateLayer(5);
            // The scripted event had six updates and the added one five, yet both stop at 3, so a
            // finished event's Update is not called again.
            Assert.Equal(3f, scripted.Ran);
            Assert.Equal(3f, added.Ran);
        }

        [Fact]
        public void AMapChangeWaitsForTheNextUpdateAndKeepsOnlyTheHeroes()
        {
            NewLayer().SetCurrentMap(new Vector2(64, 200), @"Test\Test", true);
            Map first = layer.CurrentMap;
            TestHero hero = new TestHero(layer);
            Walker enemy = new Walker(layer, false);
            layer.AddCharacter(hero);
            layer.AddCharacter(enemy);
            Assert.Equal(new Hero[] { hero }, layer.Heroes);
            UpdateLayer(1);

            // Passing false defers the switch, and the old map stays current until the next
            // update.
            layer.SetCurrentMap(new Vector2(100, 150), "Test", false);
            Assert.True(layer.SwitchingMap);
            Assert.Same(first, layer.CurrentMap);

            UpdateLayer(1);
            Assert.False(layer.SwitchingMap);
            Assert.NotSame(first, layer.CurrentMap);
            Assert.Equal(first.File, layer.CurrentMap.File);
            // Only the hero carries over to the new map; the enemy's mask leaves the terrain, and
            // the 3 terrain objects without an owner come from the level itself.
            Assert.Equal(new Character[] { hero }, layer.Characters);
            Assert.DoesNotContain(enemy.BodyMask.TerrainObject, layer.Terrain.CollisionObjects);
            Assert.Equal(3, layer.Terrain.CollisionObjects.Count(o => o.OwnerCharacter == null));
            // The old map's layers are taken out of the scene.
            Assert.DoesNotContain(first.FindLayer("Ground"), scene.Layers);
            Assert.Equal(new Vector2(100, 150), layer.SpawnPoint);
            // The hero is placed so that its feet are at the spawn's Y of 150.
            Assert.InRange(hero.BodyMask.MainRect.Y2, 150f, 151f);
        }

        [Fact]
        public void HitTestsTellHeroesFromEnemiesAndSkipDisabledMasks()
        {
            NewLayer();
            TestHero hero = new TestHero(layer);
            Walker enemy = new Walker(layer, false);
            hero.Pos = new Vector2(100, 100);
            enemy.Pos = new Vector2(200, 100);
            RectangleF both = new RectangleF(90, 100, 200, 20);

            // Given a rectangle, IsCollidingWithHero returns the hero; given a terrain object, it
            // returns the hero's terrain object.
            Assert.Same(hero, layer.Terrain.IsCollidingWithHero(both));
            Assert.Equal(new[] { enemy.BodyMask.TerrainObject }, layer.Terrain.IsCollidingWithEnemies(both));
            Assert.Null(layer.Terrain.IsCollidingWithRest(both));
            Assert.Null(layer.Terrain.IsCollidingWithHero(enemy.BodyMask.TerrainObject));
            // Moving the enemy to (104, 110) makes its mask overlap the hero's.
            enemy.Pos = new Vector2(104, 110);
            Assert.Same(hero.BodyMask.TerrainObject, layer.Terrain.IsCollidingWithHero(enemy.BodyMask.TerrainObject));

            hero.BodyMask.TerrainObject.IsActive = false;
            Assert.Null(layer.Terrain.IsCollidingWithHero(both));
        }

        [Fact]
        public void TheLayerAnswersAboutHeroesAndTheScreen()
        {
            NewLayer().SetCurrentMap(new Vector2(64, 200), @"Test\Test", true);
            TestHero near = new TestHero(layer), far = new TestHero(layer);
            layer.AddCharacter(near);
            layer.AddCharacter(far);
            near.Pos = new Vector2(300, 100);
            far.Pos = new Vector2(900, 100);

            Vector2 dir = Vector2.Zero;
            Hero closest = null;
            float dist = layer.DistFromClosestHero(new Vector2(246, 119), ref dir, ref closest);
            Assert.Same(near, closest);
            // The result points from the point to the hero's body centre, (300 + 6, 100 + 19) =
            // (306, 119), giving a direction of (60, 0) and a distance of 60.
            Assert.Equal(new Vector2(60, 0), dir);
            Assert.Equal(60f, dist, 3);
            Assert.False(layer.HerosDead);

            // The camera centres on the heroes, kept within the map's bounds.
            UpdateLayer(1);
            // The camera X is the midpoint of the heroes' centres, (306 + 906) / 2 = 606, which
            // lies between the map's bounds of 320 and 640; Y is held at 120 because MinPoint.Y
            // equals MaxPoint.Y.
            Assert.Equal(new Vector2(606, 120), new Vector2(layer.LayerCamera.PosX, layer.LayerCamera.PosY));
            // The 800-wide view centred at 606 ends at 1006, so the rectangle at 1100 is off
            // screen and the one at 1000 is on it.
            Assert.True(layer.IsOutsideScreen(new RectangleF(1100, 100, 10, 10)));
            Assert.False(layer.IsOutsideScreen(new RectangleF(1000, 100, 10, 10)));
            layer.LayerCamera.LockedControls = false;
            // With its controls unlocked, the camera keeps the X it was given and is neither
            // re-centred nor held to the map's bounds.
            layer.LayerCamera.PosX = 0;
            UpdateLayer(1);
            Assert.Equal(0f, layer.LayerCamera.PosX);
        }

        [Theory]
        [InlineData(true, 154f)]
        [InlineData(false, 140f)]
        public void ANewMaskShapeKeepsTheFeetOnlyWhenAdjusted(bool adjustPos, float top)
        {
            NewLayer();
            Walker body = new Walker(layer, false);
            body.Pos = new Vector2(100, 140);
            // The height goes from 38 to 24; with adjustment the feet stay at 178, so the top
            // moves to 140 + 38 - 24 = 154, and without it the top stays at 140.
            body.Reshape(new RectMaskInfo(new Vector2(4, 8), new Vector2(12, 24)), adjustPos);

            Assert.Equal(top, body.BodyMask.Pos.Y);
            Assert.Equal(body.BodyMask.Pos, body.Pos);
        }

        [Fact]
        public void PickupsAreMadeByTheGamesFactory()
        {
            PickupLayer pickups = NewLayer().PickupLayer;
            List<string> asked = new List<string>();
            // The factory records each request and returns null, so no pickup is added.
            pickups.PickupFactory = (pos, name) => { asked.Add(name + pos); return null; };

            pickups.AddPickup(new Vector2(5, 6), "Turbo");
            // The position is formatted in Vector2's {X:5 Y:6} style after the name.
            Assert.Equal(new[] { "Turbo{X:5 Y:6}" }, asked);
            Assert.Empty(pickups.Pickups);
        }

        #endregion
    }
}
