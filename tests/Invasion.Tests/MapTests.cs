using System.Collections.Generic;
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
            RectangleTerrain body = new RectangleTerrain(1, new Vector2(12, 38));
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
            RectangleTerrain body = Body(terrain, right ? 560 : 640, 162);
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
            Wall(terrain, 300, 200 - stepHeight, 200, stepHeight);
            RectangleTerrain body = Body(terrain, 280, 162);
            Run(terrain, 2);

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
            RectangleF rect = new RectangleF(x, y, 10, 10);

            Assert.Equal(found ? floor : null, terrain.IsCollidingWithRest(rect));
            Assert.Equal(found ? floor : null, terrain.IsCollidingWithRestNoNotSolid(rect));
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
            box.OnHitEvent = (source, result) =>
            {
                hits.Add(source);
                terrain.RemoveCollisionObject(source);
            };
            RectangleTerrain body = Body(terrain, 110, 0);
            body.IgnoreGravity = true;

            Assert.Empty(terrain.IsCollidingWithEnemies(new RectangleF(90, 90, 20, 20)));
            Assert.Equal(new TerrainObject[] { box }, hits);
            Assert.Empty(terrain.IsCollidingWithEnemies(new RectangleF(90, 90, 20, 20)));
            Assert.Single(hits);

            // A box that is hit like an enemy is no wall.
            box.IsActive = true;
            terrain.AddCollisionObject(box);
            body.Pos = new Vector2(body.Pos.X, 90);
            terrain.Update(Step);
            Assert.Equal(90f, body.Pos.Y, 3);
        }

        #endregion
    }
}
