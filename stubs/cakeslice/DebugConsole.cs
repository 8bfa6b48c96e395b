// Stand-in for cakeslice DebugConsole, not the library.
// Only aliased by the game (using console = cakeslice.DebugConsole;): the namespace must exist, nothing in it is called.
namespace cakeslice.DebugConsole { static class Imported { } }
