// Stand-in for macOS frameworks that the code only imports (a using directive and no type used):
// each namespace needs one type to exist, so each holds an empty marker.
namespace AVFoundation { internal static class Framework { } }
namespace AudioToolbox { internal static class Framework { } }
namespace AudioUnit { internal static class Framework { } }
namespace CoreData { internal static class Framework { } }
namespace CoreMedia { internal static class Framework { } }
namespace CoreServices { internal static class Framework { } }
namespace CoreVideo { internal static class Framework { } }
namespace GLKit { internal static class Framework { } }
namespace ImageIO { internal static class Framework { } }
namespace iTunesLibrary { internal static class Framework { } }
namespace MediaPlayer { internal static class Framework { } }
namespace Network { internal static class Framework { } }
namespace OpenDirectory { internal static class Framework { } }
namespace SceneKit { internal static class Framework { } }
namespace ScriptingBridge { internal static class Framework { } }
namespace SearchKit { internal static class Framework { } }
namespace SpriteKit { internal static class Framework { } }
namespace SystemConfiguration { internal static class Framework { } }
namespace UniformTypeIdentifiers { internal static class Framework { } }
