namespace Wimbledon
{
    /// <summary>
    /// Something a level runs every update while it is active: a scripted sequence named in the
    /// level file or an event made from a level prop. The map that holds it runs it and undoes
    /// it when the map is left.
    /// </summary>
    public class Event
    {
        protected Camera camera;
        protected bool isActive;
        protected ObjectLayer owner;
        protected SceneManager sceneManager;

        /// <summary>
        /// The owner layer's time step of the current update.
        /// </summary>
        protected float timeDelta;

        public Event(ObjectLayer objectLayer, string eventName)
        {
            owner = objectLayer;
            camera = objectLayer.LayerCamera;
            sceneManager = objectLayer.SceneManager;
            isActive = true;
        }

        /// <summary>
        /// Stops the event for good; overrides also take back what it put in the scene.
        /// </summary>
        public virtual void Undo()
        {
            isActive = false;
        }

        /// <summary>
        /// One step of the event; each kind of event overrides it (the base has nothing to do).
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Runs one update of an active event; false once it has finished.
        /// </summary>
        public bool Run(float timeDelta)
        {
            if (isActive)
            {
                this.timeDelta = timeDelta;
                Update();
            }
            return isActive;
        }
    }
}
