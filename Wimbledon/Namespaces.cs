// The engine's sub-namespaces that src/ imports. They hold no type the game uses; each
// carries one internal marker so that the namespace exists in the engine assembly.
namespace Wimbledon.Data { internal static class NamespaceMarker { } }
namespace Wimbledon.Render { internal static class NamespaceMarker { } }
namespace Wimbledon.TwoD { internal static class NamespaceMarker { } }
namespace Wimbledon.TwoD.Menus { internal static class NamespaceMarker { } }
namespace Wimbledon.Pathfinding { internal static class NamespaceMarker { } }
namespace Wimbledon.Input { internal static class NamespaceMarker { } }
namespace Wimbledon.Framework { internal static class NamespaceMarker { } }
