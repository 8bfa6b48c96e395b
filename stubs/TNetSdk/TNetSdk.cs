// Stand-in for TNetSdk, not the library.
// Only imported by the game (using TNetSdk;): the namespace must exist, nothing in it is called.
namespace TNetSdk { static class Imported { } }
