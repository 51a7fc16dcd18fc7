using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A level of a stage, read from its level file: its layers (added to the scene), its terrain,
    /// its named objects, its props and its scripted events, which it runs every update. The file:
    /// <code>
    /// &lt;Map Name="Hangar" MinPoint="x,y" MaxPoint="x,y" [Gravity="g"] [MaxGravity="v"]&gt;
    ///   &lt;TileLayer Name="Wall" Depth="-1" [Parallax="x,y"] [Visible="false"]&gt;
    ///     &lt;Tile Name="Cycle1" Texture="hangar.png" X="0" Y="0" W="32" H="32" [SrcX="0"] [SrcY="0"]/&gt;
    ///   &lt;/TileLayer&gt;
    ///   &lt;ParticleLayer Name="InvaderBeam1" File="Effects\beam.xml" Depth="1" [X="0"] [Y="0"]/&gt;
    ///   &lt;Terrain Name="Floor" X="0" Y="200" W="640" H="40" [Type="NotSolid|Climbable"] [Surface="x,y"]/&gt;
    ///   &lt;Prop Name="Zombies" X="300" Y="160" Type="AddEnemy"&gt;&lt;Param&gt;Zombie&lt;/Param&gt;...&lt;/Prop&gt;
    ///   &lt;Event Class="HangarChaseEvent" Name="Chase" [Tile="TreeTile"]/&gt;
    ///   &lt;Character Class="BikeBoss" X="-200" Y="112" [Health="90"] [Level="1"]/&gt;
    /// &lt;/Map&gt;
    /// </code>
    /// Layer depths count from the object layer's (negative is behind the characters). MinPoint and
    /// MaxPoint bound the camera's centre. Props go to the object layer's EventInterpreter; events
    /// and characters are made by class name from its EventAssembly (a character through its
    /// (ObjectLayer, health, level) constructor, added to the object layer at X,Y), all in file
    /// order once every layer and terrain rectangle is in place. Names the code looks up are matched exactly.
    /// </summary>
    public class Map
    {
        protected ObjectLayer owner;
        protected SceneManager sceneManager;
        protected XElement root;
        protected List<Event> events = new List<Event>();
        protected List<Entity2D> objects = new List<Entity2D>();
        protected List<TerrainObject> terrainObjects = new List<TerrainObject>();

        /// <summary>
        /// Reads the level file and puts its layers and terrain in place; StartEvents then makes
        /// its props and events.
        /// </summary>
        public Map(ObjectLayer objectLayer, string file)
        {
            owner = objectLayer;
            sceneManager = objectLayer.SceneManager;
            File = WimbledonGlobal.NormalisePath(file);
            LayerList = new List<Layer>();
            root = WimbledonGlobal.GetRootNode(File);

            Name = (string)root.Attribute("Name") ?? Path.GetFileNameWithoutExtension(File);
            MinPoint = MathFunctions.Vector2FromString(root.Attribute("MinPoint").Value);
            MaxPoint = MathFunctions.Vector2FromString(root.Attribute("MaxPoint").Value);
            if (root.Attribute("Gravity") != null)
                owner.Terrain.Gravity = (float)root.Attribute("Gravity");
            if (root.Attribute("MaxGravity") != null)
                owner.Terrain.MaxGravity = (float)root.Attribute("MaxGravity");

            foreach (XElement node in root.Elements())
            {
                switch (node.Name.LocalName)
                {
                    case "TileLayer":
                        LoadTileLayer(node);
                        break;
                    case "ParticleLayer":
                        CustomParticleSystem particles = new CustomParticleSystem(sceneManager,
                            new Vector3(ReadFloat(node, "X"), ReadFloat(node, "Y"), 0), owner.LayerCamera, ReadDepth(node), ReadName(node));
                        particles.Import(WimbledonGlobal.GetRootNode(StringHelper.Home + node.Attribute("File").Value));
                        AddLayer(particles);
                        break;
                    case "Terrain":
                        LoadTerrain(node);
                        break;
                }
            }
        }

        /// <summary>
        /// The level file, as a path for this machine.
        /// </summary>
        public string File { get; private set; }
        public List<Layer> LayerList { get; private set; }
        public Vector2 MaxPoint { get; private set; }
        public Vector2 MinPoint { get; set; }
        public string Name { get; private set; }

        #region Loading

        static string ReadName(XElement node)
        {
            return (string)node.Attribute("Name") ?? "";
        }

        static float ReadFloat(XElement node, string attribute)
        {
            return (float?)node.Attribute(attribute) ?? 0;
        }

        int ReadDepth(XElement node)
        {
            return owner.Depth + ((int?)node.Attribute("Depth") ?? 0);
        }

        protected void AddLayer(Layer layer)
        {
            sceneManager.AddLayer(layer);
            LayerList.Add(layer);
            objects.Add(layer);
        }

        protected void LoadTileLayer(XElement node)
        {
            TileLayer layer = new TileLayer(sceneManager, Vector3.Zero, owner.LayerCamera, ReadDepth(node), ReadName(node));
            if (node.Attribute("Parallax") != null)
                layer.Parallax = MathFunctions.Vector2FromString(node.Attribute("Parallax").Value);
            if (node.Attribute("Visible") != null)
                layer.Visible = (bool)node.Attribute("Visible");

            foreach (XElement tileNode in node.Elements("Tile"))
            {
                Rectangle source = new Rectangle((int?)tileNode.Attribute("SrcX") ?? 0, (int?)tileNode.Attribute("SrcY") ?? 0,
                    (int)tileNode.Attribute("W"), (int)tileNode.Attribute("H"));
                Tile tile = new Tile(layer, sceneManager.Media.CreateTexture2DFromFile(tileNode.Attribute("Texture").Value), source,
                    new Vector2(ReadFloat(tileNode, "X"), ReadFloat(tileNode, "Y")));
                tile.Name = ReadName(tileNode);
                layer.AddTile(tile);
                objects.Add(tile);
            }
            AddLayer(layer);
        }

        protected void LoadTerrain(XElement node)
        {
            RectangleTerrain rect = new RectangleTerrain(0, new Vector2(ReadFloat(node, "W"), ReadFloat(node, "H")));
            rect.Name = ReadName(node);
            rect.Pos = new Vector2(ReadFloat(node, "X"), ReadFloat(node, "Y"));
            string type = (string)node.Attribute("Type");
            rect.notSolid = type == "NotSolid";
            rect.CanClimb = type == "Climbable";
            if (node.Attribute("Surface") != null)
                rect.SurfaceDirection = MathFunctions.Vector2FromString(node.Attribute("Surface").Value);

            owner.Terrain.AddCollisionObject(rect);
            terrainObjects.Add(rect);
            objects.Add(rect);
        }

        /// <summary>
        /// Hands the props to the interpreter and makes the scripted events and characters, in
        /// file order.
        /// </summary>
        public void StartEvents()
        {
            foreach (XElement node in root.Elements())
            {
                if (node.Name.LocalName == "Prop")
                {
                    List<EventParameter> parameters = node.Elements("Param").Select(p => new EventParameter(p.Value)).ToList();
                    EventInfo info = new EventInfo((EventType)Enum.Parse(typeof(EventType), node.Attribute("Type").Value), parameters);
                    EventProp prop = new EventProp(ReadName(node), new Vector2(ReadFloat(node, "X"), ReadFloat(node, "Y")), info);
                    owner.EventInterpreter.Interpret(owner, prop, this);
                }
                else if (node.Name.LocalName == "Event")
                {
                    AddEvent(CreateEvent(node));
                }
                else if (node.Name.LocalName == "Character")
                {
                    Character character = (Character)Activator.CreateInstance(FindClass(node),
                        owner, (int?)node.Attribute("Health") ?? 1, (int?)node.Attribute("Level") ?? 1);
                    owner.AddCharacter(character);
                    character.Pos = new Vector2(ReadFloat(node, "X"), ReadFloat(node, "Y"));
                }
            }
        }

        /// <summary>
        /// The class of the event assembly named by the node's Class.
        /// </summary>
        Type FindClass(XElement node)
        {
            string className = node.Attribute("Class").Value;
            return Array.Find(owner.EventAssembly.GetTypes(), t => t.Name == className);
        }

        /// <summary>
        /// Makes the event class named by the node through its one constructor, which may take
        /// this map, the object layer, the event's name and the tile named by the node's Tile.
        /// </summary>
        protected Event CreateEvent(XElement node)
        {
            ConstructorInfo constructor = FindClass(node).GetConstructors()[0];
            object[] args = constructor.GetParameters().Select(p =>
                p.ParameterType == typeof(Map) ? this :
                p.ParameterType == typeof(ObjectLayer) ? owner :
                p.ParameterType == typeof(Tile) ? FindObject((string)node.Attribute("Tile")) :
                (object)ReadName(node)).ToArray();
            return (Event)constructor.Invoke(args);
        }

        #endregion

        /// <summary>
        /// The event runs on every update from now on, until it finishes.
        /// </summary>
        public virtual void AddEvent(Event e)
        {
            events.Add(e);
        }

        public virtual Layer FindLayer(string name)
        {
            return LayerList.Find(layer => layer.Name == name);
        }

        /// <summary>
        /// A tile, terrain rectangle or layer of the map by name, or null.
        /// </summary>
        public virtual Entity2D FindObject(string name)
        {
            return objects.Find(obj => obj.Name == name);
        }

        public void Update(float timeDelta)
        {
            foreach (Event e in events.ToArray())
                e.Run(timeDelta);
        }

        /// <summary>
        /// Leaves the map: its events are undone and its layers and terrain taken away.
        /// </summary>
        public void Dispose()
        {
            foreach (Event e in events)
                e.Undo();
            foreach (Layer layer in LayerList)
                sceneManager.RemoveAndDisposeLayer(layer);
            foreach (TerrainObject obj in terrainObjects)
                owner.Terrain.RemoveCollisionObject(obj);
        }
    }
}
